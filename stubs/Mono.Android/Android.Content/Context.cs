// Stand-in for the Android host (Mono.Android): Android.Content.Context, the app's environment: its services,
// preferences, package and the activities it starts.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;

namespace Android.Content
{
    /// <summary>
    /// Context here keeps no real Android state: each service request gives a new manager or a
    /// shared stub instance, and any name not in the switch gives null, as on Android. Preferences
    /// are cached once per name for the whole process.
    /// </summary>
    public class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";
        public const string TelephonyService = "phone";
        public const string WifiService = "wifi";
        public const string InputMethodService = "input_method";
        public const string ConnectivityService = "connectivity";

        internal static readonly Dictionary<string, ISharedPreferences> _preferencias = new Dictionary<string, ISharedPreferences>();

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ActivityService:
                    return new ActivityManager();
                case LayoutInflaterService:
                    return new Android.Views.LayoutInflater(this);
                case LocationService:
                    return Android.Locations.LocationManager.Instancia;
                case TelephonyService:
                    return new Android.Telephony.TelephonyManager();
                case WifiService:
                    return new Android.Net.Wifi.WifiManager();
                case InputMethodService:
                    return Android.Views.InputMethods.InputMethodManager.Instancia;
                case ConnectivityService:
                    return new Android.Net.ConnectivityManager();
            }
            return null;
        }

        public Context ApplicationContext { get { return Application.Context; } }

        public string PackageName { get { return PackageManager.Manifesto.Pacote; } }

        public PackageManager PackageManager { get { return new PackageManager(); } }

        public Android.Content.Res.Resources Resources { get { return new Android.Content.Res.Resources(); } }

        // The app's own folder for files, under the data folder of the storage.
        public Java.IO.File FilesDir
        {
            get
            {
                string pasta = System.IO.Path.Combine(Android.OS.Environment.DataDirectory.Path, "data", PackageName, "files");
                System.IO.Directory.CreateDirectory(pasta);
                return new Java.IO.File(pasta);
            }
        }

        public ContentResolver ContentResolver { get { return new ContentResolver(); } }

        public Android.Content.Res.AssetManager Assets { get { return new Android.Content.Res.AssetManager(); } }

        // The text of a string resource of the app (values/*.xml).
        public string GetString(int resId)
        {
            string nome = Android.Runtime.ResourceIdManager.NomeDoId("String", resId);
            if (nome == null)
                throw new Android.Content.Res.Resources.NotFoundException("String resource ID #0x" + resId.ToString("x"));
            return Android.Runtime.ResourceIdManager.Texto("@string/" + nome);
        }

        // One preferences object a name, kept in shared_prefs/<name>.xml of the data folder.
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            lock (_preferencias)
            {
                ISharedPreferences preferencias;
                if (!_preferencias.TryGetValue(name, out preferencias))
                    _preferencias[name] = preferencias = new SharedPreferences(name);
                return preferencias;
            }
        }

        public virtual void StartActivity(Intent intent)
        {
            Activity.Inicia(intent, null, -1);
        }

        public void StartActivity(Type type) { StartActivity(new Intent(this, type)); }

        private readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> _receptores = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();

        // The receiver hears the broadcasts of the filter's actions until it is unregistered.
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (_receptores)
                _receptores.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (_receptores)
            {
                if (_receptores.RemoveAll(r => r.Key == receiver) == 0)
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
            }
        }
    }

    public enum FileCreationMode
    {
        Private = 0,
        WorldReadable = 1,
        WorldWriteable = 2,
        Append = 32768
    }
}
