// Stand-in for the Android host (Mono.Android): Java.Net.URLConnection, only its guess of a content type by file name.
namespace Java.Net
{
    public abstract class URLConnection : Java.Lang.Object
    {
        public static string GuessContentTypeFromName(string fname)
        {
            int ponto = fname == null ? -1 : fname.LastIndexOf('.');
            return ponto < 0 ? null : Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(fname.Substring(ponto + 1));
        }
    }
}
