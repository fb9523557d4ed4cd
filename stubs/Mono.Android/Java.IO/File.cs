// Stand-in for the Android host (Mono.Android): Java.IO.File, a path on the local disk.
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        private readonly string _caminho;

        public File(string pathname) { _caminho = pathname; }

        public string Path { get { return _caminho; } }

        public string AbsolutePath { get { return System.IO.Path.GetFullPath(_caminho); } }

        public bool IsDirectory { get { return System.IO.Directory.Exists(_caminho); } }

        public bool Exists()
        {
            return System.IO.File.Exists(_caminho) || System.IO.Directory.Exists(_caminho);
        }

        public bool Delete()
        {
            if (System.IO.File.Exists(_caminho)) { System.IO.File.Delete(_caminho); return true; }
            if (System.IO.Directory.Exists(_caminho)) { System.IO.Directory.Delete(_caminho); return true; }
            return false;
        }

        // Creates the empty file; false when it already exists. Fails, as in Java, when the folder is missing.
        public bool CreateNewFile()
        {
            if (Exists())
                return false;
            try
            {
                using (new System.IO.FileStream(_caminho, System.IO.FileMode.CreateNew)) { }
            }
            catch (System.IO.IOException e)
            {
                throw new IOException(e.Message);
            }
            return true;
        }
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
    }
}
