// Stand-in for the Android host (Mono.Android): Java.Lang.JavaSystem (java.lang.System).
namespace Java.Lang
{
    public static class JavaSystem
    {
        public static long CurrentTimeMillis() { return System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

        public static void Exit(int status) { System.Environment.Exit(status); }
    }
}
