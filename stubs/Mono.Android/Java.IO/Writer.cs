// Stand-in for the Android host (Mono.Android): Java.IO writers (Writer, FileWriter) over .NET text writers.
namespace Java.IO
{
    public abstract class Writer : Java.Lang.Object
    {
        internal System.IO.TextWriter Escritor;

        public void Write(string str) { Escritor.Write(str); }

        public void Close() { Escritor.Dispose(); }
    }

    public class FileWriter : Writer
    {
        public FileWriter(File file) { Escritor = new System.IO.StreamWriter(file.Path, false); }
    }
}
