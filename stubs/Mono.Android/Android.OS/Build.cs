// Stand-in for the Android host (Mono.Android): Android.OS.Build, the device's make and system version, taken from
// the settings ANDROID_MANUFACTURER, ANDROID_MODEL and ANDROID_RELEASE ("unknown" when not set).
namespace Android.OS
{
    public static class Build
    {
        public static readonly string Manufacturer = Configuracao("ANDROID_MANUFACTURER");
        public static readonly string Model = Configuracao("ANDROID_MODEL");

        public static class VERSION
        {
            public static readonly string Release = Configuracao("ANDROID_RELEASE");
        }

        private static string Configuracao(string nome)
        {
            return System.Environment.GetEnvironmentVariable(nome) ?? "unknown";
        }
    }
}
