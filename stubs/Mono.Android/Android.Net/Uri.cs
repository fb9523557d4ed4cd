// Stand-in for the Android host (Mono.Android): Android.Net.Uri, held as its text.
namespace Android.Net
{
    /// <summary>
    /// Unlike Android, this stub leaves the path unencoded.
    /// </summary>
    public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        public static Uri FromFile(Java.IO.File file) { return new UriTexto("file://" + file.AbsolutePath); }

        public static Uri Parse(string uriString) { return new UriTexto(uriString); }

        private class UriTexto : Uri
        {
            private readonly string _texto;

            internal UriTexto(string texto) { _texto = texto; }

            public override string ToString() { return _texto; }
        }
    }
}
