// Stand-in for the Android host (Mono.Android): Java.Util.Zip.ZipOutputStream, writing zip entries through System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace Java.Util.Zip
{
    public class ZipOutputStream : Java.Lang.Object
    {
        private Stream _destino;
        private ZipArchive _arquivo;
        private Stream _entradaAtual;

        public ZipOutputStream(Stream output)
        {
            _destino = output;
            _arquivo = new ZipArchive(output, ZipArchiveMode.Create, true);
        }

        public void PutNextEntry(ZipEntry e)
        {
            CloseEntry();
            // A repeated name makes a second entry here, where Java throws ZipException.
            _entradaAtual = _arquivo.CreateEntry(e.Name).Open();
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            // With no entry open this throws NullReferenceException, where Java throws
            // ZipException.
            _entradaAtual.Write(buffer, offset, count);
        }

        public void CloseEntry()
        {
            if (_entradaAtual != null)
                _entradaAtual.Dispose();
            _entradaAtual = null;
        }

        // A second Close (or Dispose after Close) does nothing.
        public void Close()
        {
            if (_arquivo == null)
                return;
            CloseEntry();
            _arquivo.Dispose();
            _destino.Dispose();
            _arquivo = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
        }
    }
}
