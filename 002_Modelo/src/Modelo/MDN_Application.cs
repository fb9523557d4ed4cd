/*
 * Sets up the process-wide settings and decides how the app is starting, based on which activity
 * tops the current task. OnCreate opens the "StaticValues" private preferences into the static
 * AppSettings, then runs CheckApplicationStartMode. That method reads the top task, adjusts the
 * auto-login, last user and recovered flags, and in two cases relaunches an activity and exits the
 * process. The persisted IdfRecuperada flag carries across that exit, so the new process knows a
 * restart just happened.
 */
using System;
using Android.App;
using Android.Runtime;
using Android.Content;
using Android.Util;

namespace Modelo {
	[Application]
	public class MDN_Application : Application {
		/// <summary>
		/// Null until OnCreate runs; TurnOffAutoLogin checks for that before using it.
		/// </summary>
		public static MDN_ApplicationSettings AppSettings;

		/// <summary>
		/// Xamarin needs this (IntPtr, JniHandleOwnership) constructor so Android can create the
		/// managed instance for the Java-side application object.
		/// </summary>
		public MDN_Application(IntPtr intptr, JniHandleOwnership jni): base(intptr, jni) {
			Log.Info("FENVIVIK", "MDN_Application.MDN_Application()");
		}
		
		public override void OnTrimMemory(TrimMemory level) {
			Log.Info("FENVIVIK", "MDN_Application.OnTrimMemory().");
			base.OnTrimMemory(level);
		}
		
		public override void OnCreate() {
			base.OnCreate();
			
			// Must come before CheckApplicationStartMode, which reads and writes these settings.
			AppSettings = new MDN_ApplicationSettings(GetSharedPreferences("StaticValues", FileCreationMode.Private));
			
			CheckApplicationStartMode();
		}
		
		private void CheckApplicationStartMode() {
			try {
				// An empty task list, a null service or a null top activity throws into the catch
				// below, which only logs and leaves the settings as they are.
				var am = Android.App.Application.Context.GetSystemService(Context.ActivityService) as Android.App.ActivityManager;
				var processInfo = am.GetRunningTasks(1)[0];
				if(processInfo.TopActivity.ClassName.EndsWith("ACN_Manutencao")) {
					Android.Util.Log.Info("FENVIVIK", "MDN_Application.CheckApplicationStartMode: Manage mode: " + processInfo.NumActivities);
					AppSettings.IdfAutoLogin = false;
					AppSettings.LastLoginUserName = null;
				 	// With ACN_Manutencao as the only activity in the task, no relaunch is needed,
				 	// so the recovery flag is cleared.
				 	if(processInfo.NumActivities == 1) {
						Android.Util.Log.Info("FENVIVIK", "MDN_Application.CheckApplicationStartMode: Manage mode - only activity");
						AppSettings.IdfRecuperada = false;
					} else if(AppSettings.IdfRecuperada) {
						Android.Util.Log.Info("FENVIVIK", "MDN_Application.CheckApplicationStartMode: Manage mode - already recovered");
						AppSettings.IdfRecuperada = false;
					} else {
						Android.Util.Log.Info("FENVIVIK", "MDN_Application.CheckApplicationStartMode: Manage mode - recovering to make sure no errors");
						AppSettings.IdfRecuperada = true;
						// The intent restarts that activity as the root of a fresh task, clearing
						// the existing one.
						Intent recResetIntent = Intent.MakeRestartActivityTask(processInfo.TopActivity);
						StartActivity(recResetIntent);
						// Kills the process so the relaunch begins with a new OnCreate; the return
						// is reached only if Exit does not end the process.
						Java.Lang.JavaSystem.Exit(0); 
						return; 
					}
				} else if(processInfo.TopActivity.ClassName.EndsWith("ACN_Inicializacao") || processInfo.TopActivity.ClassName.EndsWith("ACN_Manutencao")) {
					// After a relaunch, auto-login is enabled only when a user name is still
					// stored; e.g. with LastLoginUserName null or empty, IdfAutoLogin becomes
					// false.
					if(AppSettings.IdfRecuperada) {
						Android.Util.Log.Info("FENVIVIK", "MDN_Application.CheckApplicationStartMode: Recovered mode");
						if(!String.IsNullOrEmpty(AppSettings.LastLoginUserName))
							AppSettings.IdfAutoLogin = true;
						else
							AppSettings.IdfAutoLogin = false;
						AppSettings.IdfRecuperada = false;
						// The toast text is chosen by whether the default locale language contains
						// "pt" or "es", with English otherwise.
						if(Java.Util.Locale.Default.Language.Contains("pt"))
							Android.Widget.Toast.MakeText(Android.App.Application.Context, "Aguarde, reiniciando o sistema...", Android.Widget.ToastLength.Long).Show();
						else if(Java.Util.Locale.Default.Language.Contains("es"))
							Android.Widget.Toast.MakeText(Android.App.Application.Context, "Espere, reiniciando el sistema...", Android.Widget.ToastLength.Long).Show();
						else
							Android.Widget.Toast.MakeText(Android.App.Application.Context, "Please wait, restarting the system...", Android.Widget.ToastLength.Long).Show();
					} else {
						Android.Util.Log.Info("FENVIVIK", "MDN_Application.CheckApplicationStartMode: Normal mode");
						TurnOffAutoLogin();
					}
				} else {
					// Any other top activity is treated as a restart into an inner screen: set the
					// flag, then relaunch the package's launch activity and exit.
					Android.Util.Log.Info("FENVIVIK", "MDN_Application.CheckApplicationStartMode: Android restart mode: " + processInfo.TopActivity.ClassName);
					AppSettings.IdfAutoLogin = false;
					AppSettings.IdfRecuperada = true;
					if(Java.Util.Locale.Default.Language.Contains("pt"))
						Android.Widget.Toast.MakeText(Android.App.Application.Context, "Aguarde, reiniciando o sistema...", Android.Widget.ToastLength.Long).Show();
					else if(Java.Util.Locale.Default.Language.Contains("es"))
						Android.Widget.Toast.MakeText(Android.App.Application.Context, "Espere, reiniciando el sistema...", Android.Widget.ToastLength.Long).Show();
					else
						Android.Widget.Toast.MakeText(Android.App.Application.Context, "Please wait, restarting the system...", Android.Widget.ToastLength.Long).Show();
					// The component comes from the package's launch intent, so the relaunch always
					// targets the launcher activity.
					Intent recResetIntent = Intent.MakeRestartActivityTask(Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(Android.App.Application.Context.PackageName).Component);
					StartActivity(recResetIntent);
					Java.Lang.JavaSystem.Exit(0); 
					return;
				}
			} catch(Exception Err) {
				Android.Util.Log.Info("FENVIVIK", "MDN_Application.CheckApplicationRestart(): " + Err.Message);
			}
		}
		
		/// <summary>
		/// Static so it can be called from anywhere; each setter removes its key when given false
		/// or null.
		/// </summary>
		public static void TurnOffAutoLogin() {
			if(AppSettings != null) {
				AppSettings.IdfAutoLogin = false;
				AppSettings.IdfRecuperada = false;
				AppSettings.LastLoginUserName = null;
			}
		}
	}
}
