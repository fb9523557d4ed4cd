// Stand-in for the Android host (Mono.Android): Android.App.Application, the app's own context, created once at start.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
    public class Application : Context
    {
        private static Application _contexto;

        public Application() { _contexto = this; }

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

        /// <summary>
        /// The app's context: the Application created last, or a plain one when the app made none.
        /// </summary>
        public static Context Context
        {
            get
            {
                if (_contexto == null)
                    new Application();
                return _contexto;
            }
        }

        public virtual void OnCreate() { }

        /// <summary>
        /// Ends the app's process, as the phone does when it kills it: its activities, dialogs, toast, UI queue,
        /// preferences read and Application go, and the next start begins afresh (the storage stays).
        /// </summary>
        public static void EncerraProcesso()
        {
            lock (Activity._pilha) Activity._pilha.Clear();
            lock (Dialog._abertos) Dialog._abertos.Clear();
            lock (Android.OS.Looper.MainLooper._fila) Android.OS.Looper.MainLooper._fila.Clear();
            lock (_preferencias) _preferencias.Clear();
            Android.Widget.Toast.Ultimo = null;
            _contexto = null;
        }

        public virtual void OnTrimMemory(TrimMemory level) { }
    }

    public enum TrimMemory
    {
        Complete = 80,
        Moderate = 60,
        Background = 40,
        UiHidden = 20,
        RunningCritical = 15,
        RunningLow = 10,
        RunningModerate = 5
    }
}
