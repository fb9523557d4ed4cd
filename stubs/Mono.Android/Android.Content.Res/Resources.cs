// Stand-in for the Android host (Mono.Android): Android.Content.Res.Resources, the app's resources read from the resource folder.
namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public class NotFoundException : Android.Util.AndroidRuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}
