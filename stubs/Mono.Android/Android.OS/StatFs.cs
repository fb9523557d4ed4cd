// Stand-in for the Android host (Mono.Android): Android.OS.StatFs, the size and free space of the disk that holds a path.
using System.IO;

namespace Android.OS
{
    public class StatFs : Java.Lang.Object
    {
        private const int TamanhoBloco = 4096;
        private readonly DriveInfo _disco;

        public StatFs(string path) { _disco = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))); }

        public int BlockSize { get { return TamanhoBloco; } }

        public int BlockCount { get { return (int)(_disco.TotalSize / TamanhoBloco); } }

        public int AvailableBlocks { get { return (int)(_disco.AvailableFreeSpace / TamanhoBloco); } }
    }
}
