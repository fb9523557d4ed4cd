// Stand-in for the Android host (Mono.Android): Android.Database.CursorIndexOutOfBoundsException.
namespace Android.Database
{
    public class CursorIndexOutOfBoundsException : Java.Lang.IndexOutOfBoundsException
    {
        public CursorIndexOutOfBoundsException(string message) : base(message) { }
    }
}
