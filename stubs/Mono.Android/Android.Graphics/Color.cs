// Stand-in for the Android host (Mono.Android): Android.Graphics.Color, an ARGB colour.
namespace Android.Graphics
{
    public struct Color
    {
        private readonly int _argb;

        public Color(int argb) { _argb = argb; }

        public int ToArgb() { return _argb; }
    }
}
