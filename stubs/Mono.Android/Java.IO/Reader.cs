// Stand-in for the Android host (Mono.Android): Java.IO readers (Reader, FileReader, BufferedReader) over .NET text readers.
namespace Java.IO
{
    public abstract class Reader : Java.Lang.Object
    {
        internal System.IO.TextReader Leitor;

        public virtual void Close() { Leitor.Dispose(); }
    }

    public class FileReader : Reader
    {
        public FileReader(File file)
        {
            if (!System.IO.File.Exists(file.Path))
                throw new FileNotFoundException(file.Path);
            Leitor = new System.IO.StreamReader(file.Path);
        }
    }

    public class BufferedReader : Reader
    {
        /// <summary>
        /// The wrapped reader's text reader is shared rather than buffered anew; as in Java,
        /// closing this reader closes the wrapped one too.
        /// </summary>
        public BufferedReader(Reader reader) { Leitor = reader.Leitor; }

        public string ReadLine() { return Leitor.ReadLine(); }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }
}
