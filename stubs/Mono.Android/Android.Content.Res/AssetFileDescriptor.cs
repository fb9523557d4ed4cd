// Stand-in for the Android host (Mono.Android): Android.Content.Res.AssetFileDescriptor, a file on the disk opened
// for reading.
using System.IO;

namespace Android.Content.Res
{
    public class AssetFileDescriptor : Java.Lang.Object
    {
        private readonly string _caminho;

        internal AssetFileDescriptor(string caminho) { _caminho = caminho; }

        public Stream CreateInputStream() { return new FileStream(_caminho, FileMode.Open, FileAccess.Read); }
    }
}
