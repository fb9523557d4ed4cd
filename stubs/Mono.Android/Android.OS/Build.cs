// Stand-in for the Android host (Mono.Android): Android.OS.Build, the device's make and system version, taken from
// the settings ANDROID_MANUFACTURER, ANDROID_MODEL and ANDROID_RELEASE ("unknown" when not set) and ANDROID_SDK_INT.
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Honeycomb = 11
    }

    public static class Build
    {
        public static readonly string Manufacturer = Configuracao("ANDROID_MANUFACTURER");
        public static readonly string Model = Configuracao("ANDROID_MODEL");

        public static class VERSION
        {
            public static readonly string Release = Configuracao("ANDROID_RELEASE");

            // The setting ANDROID_SDK_INT, or KitKat (19) when it is not set.
            public static readonly BuildVersionCodes SdkInt = (BuildVersionCodes)int.Parse(System.Environment.GetEnvironmentVariable("ANDROID_SDK_INT") ?? "19");
        }

        private static string Configuracao(string nome)
        {
            return System.Environment.GetEnvironmentVariable(nome) ?? "unknown";
        }
    }
}
