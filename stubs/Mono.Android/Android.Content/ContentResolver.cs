// Stand-in for the Android host (Mono.Android): Android.Content.ContentResolver. There are no content providers
// here: the only content it opens is a file:// Uri, read from the disk.
using System.IO;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        public Android.Content.Res.AssetFileDescriptor OpenAssetFileDescriptor(Android.Net.Uri uri, string mode)
        {
            string texto = uri.ToString();
            if (!texto.StartsWith("file://"))
                throw new Java.IO.FileNotFoundException("No content provider: " + texto);
            return new Android.Content.Res.AssetFileDescriptor(texto.Substring("file://".Length));
        }
    }
}
