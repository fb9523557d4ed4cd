// Stand-in for the Android host (Mono.Android): Android.Net.ParseException.
namespace Android.Net
{
    public class ParseException : Java.Lang.RuntimeException
    {
        public ParseException(string message) : base(message) { }
    }
}
