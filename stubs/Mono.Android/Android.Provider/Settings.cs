// Stand-in for the Android host (Mono.Android): Android.Provider.Settings, the names of the system settings screens.
namespace Android.Provider
{
    public class Settings : Java.Lang.Object
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}
