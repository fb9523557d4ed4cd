// Stand-in for the Android host (Mono.Android): Android.Content.ContentResolver and Android.Content.Res.AssetFileDescriptor;
// no other app shares content here, so only file addresses (file://...) can be opened: the file itself.
using System.IO;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        public Android.Content.Res.AssetFileDescriptor OpenAssetFileDescriptor(Android.Net.Uri uri, string mode)
        {
            string endereco = uri.ToString();
            if (!endereco.StartsWith("file://") || !File.Exists(endereco.Substring("file://".Length)))
                throw new Java.IO.FileNotFoundException("No content provider: " + endereco);
            return new Android.Content.Res.AssetFileDescriptor(endereco.Substring("file://".Length));
        }
    }
}

namespace Android.Content.Res
{
    public class AssetFileDescriptor : Java.Lang.Object
    {
        private readonly string _arquivo;

        internal AssetFileDescriptor(string arquivo) { _arquivo = arquivo; }

        public Stream CreateInputStream() { return File.OpenRead(_arquivo); }
    }
}
