// Stand-in for the Android host (Mono.Android): Android.Graphics.Bitmap and BitmapFactory; a bitmap is the bytes of
// its drawable file, which it writes out only in the format it already has (there is no image codec here), or pixels
// held in memory (CreateBitmap).
using System.IO;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Graphics
{
    /// <summary>
    /// Bitmaps decoded from files report zero width and height here. Compress writes the stored
    /// bytes unchanged and ignores quality, or it returns false when the format is not the file's
    /// own, where Android encodes the image again.
    /// </summary>
    public class Bitmap : Java.Lang.Object
    {
        public class CompressFormat : Java.Lang.Object
        {
            public static readonly CompressFormat Jpeg = new CompressFormat(".jpg");
            public static readonly CompressFormat Png = new CompressFormat(".png");
            public static readonly CompressFormat Webp = new CompressFormat(".webp");

            internal readonly string Extensao;

            private CompressFormat(string extensao) { Extensao = extensao; }
        }

        public sealed class Config : Java.Lang.Object
        {
            public static readonly Config Argb8888 = new Config();

            private Config() { }
        }

        private readonly byte[] _bytes;
        private readonly string _extensao;
        private int[] _pixels;

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return new Bitmap(null, null) { Width = width, Height = height, _pixels = new int[width * height] };
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public bool IsRecycled { get; private set; }

        public void EraseColor(Color c)
        {
            for (int i = 0; i < _pixels.Length; i++)
                _pixels[i] = c;
        }

        public void Recycle() { IsRecycled = true; }

        internal Bitmap(byte[] bytes, string extensao)
        {
            _bytes = bytes;
            _extensao = extensao;
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (_bytes == null || format.Extensao != _extensao)
                return false;
            stream.Write(_bytes, 0, _bytes.Length);
            return true;
        }
    }

    public static class BitmapFactory
    {
        // Null, as on Android, when there is no image for the id.
        public static Bitmap DecodeResource(Resources res, int id)
        {
            string nome = ResourceIdManager.NomeDoId("Drawable", id);
            if (nome == null || !Directory.Exists(ResourceIdManager.PastaRecursos))
                return null;
            foreach (string pasta in Directory.GetDirectories(ResourceIdManager.PastaRecursos, "drawable*"))
            {
                foreach (string arquivo in Directory.GetFiles(pasta, nome + ".*"))
                {
                    string extensao = Path.GetExtension(arquivo).ToLowerInvariant();
                    if (extensao == ".jpeg")
                        extensao = ".jpg";
                    if (extensao != ".xml")
                        return new Bitmap(File.ReadAllBytes(arquivo), extensao);
                }
            }
            return null;
        }
    }
}
