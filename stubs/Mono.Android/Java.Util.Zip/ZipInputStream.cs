// Stand-in for the Android host (Mono.Android): Java.Util.Zip.ZipInputStream, reading the entries of a zip one after another through System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace Java.Util.Zip
{
    public class ZipInputStream : Java.Lang.Object
    {
        private readonly Stream _origem;
        private readonly ZipArchive _arquivo;
        private int _indice = -1;
        private Stream _entradaAtual;

        public ZipInputStream(Stream input)
        {
            _origem = input;
            // The central directory is read here, so a damaged zip throws .NET's
            // InvalidDataException at once, not Java's ZipException on reading.
            _arquivo = new ZipArchive(input, ZipArchiveMode.Read, true);
        }

        public ZipEntry NextEntry
        {
            get
            {
                FechaEntrada();
                _indice++;
                if (_indice >= _arquivo.Entries.Count)
                    return null;
                ZipArchiveEntry entrada = _arquivo.Entries[_indice];
                _entradaAtual = entrada.Open();
                return new ZipEntry(entrada.FullName);
            }
        }

        // Returns -1 at the end of the current entry, as Java does.
        public int Read(byte[] buffer, int offset, int length)
        {
            if (_entradaAtual == null)
                return -1;
            int lidos = _entradaAtual.Read(buffer, offset, length);
            // A zero length gives -1 here, where Java gives 0.
            return lidos == 0 ? -1 : lidos;
        }

        private void FechaEntrada()
        {
            if (_entradaAtual != null)
                _entradaAtual.Dispose();
            _entradaAtual = null;
        }

        public void Close()
        {
            FechaEntrada();
            _arquivo.Dispose();
            _origem.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
        }
    }
}
