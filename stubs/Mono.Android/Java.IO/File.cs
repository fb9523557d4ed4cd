// Stand-in for the Android host (Mono.Android): Java.IO.File, a path on the local disk.
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        private readonly string _caminho;

        public File(string pathname) { _caminho = pathname; }

        public File(string parent, string child) { _caminho = System.IO.Path.Combine(parent, child); }

        public string Path { get { return _caminho; } }

        public string AbsolutePath { get { return System.IO.Path.GetFullPath(_caminho); } }

        public bool IsDirectory { get { return System.IO.Directory.Exists(_caminho); } }

        public bool Exists()
        {
            return System.IO.File.Exists(_caminho) || System.IO.Directory.Exists(_caminho);
        }

        // What exists can be read here; a folder can be written when a file can be made in it, a file when it is
        // not read-only.
        public bool CanRead() { return Exists(); }

        public bool CanWrite()
        {
            if (System.IO.File.Exists(_caminho))
                return (System.IO.File.GetAttributes(_caminho) & System.IO.FileAttributes.ReadOnly) == 0;
            if (!System.IO.Directory.Exists(_caminho))
                return false;
            try
            {
                string teste = System.IO.Path.Combine(_caminho, System.IO.Path.GetRandomFileName());
                using (new System.IO.FileStream(teste, System.IO.FileMode.CreateNew, System.IO.FileAccess.Write, System.IO.FileShare.None, 1, System.IO.FileOptions.DeleteOnClose)) { }
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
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
