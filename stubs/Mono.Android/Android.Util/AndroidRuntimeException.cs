// Stand-in for the Android host (Mono.Android): Android.Util.AndroidRuntimeException.
namespace Android.Util
{
    public class AndroidRuntimeException : Java.Lang.RuntimeException
    {
        public AndroidRuntimeException(string message) : base(message) { }
    }
}
