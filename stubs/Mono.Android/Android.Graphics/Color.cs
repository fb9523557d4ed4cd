// Stand-in for the Android host (Mono.Android): Android.Graphics.Color, an ARGB colour.
namespace Android.Graphics
{
    /// <summary>
    /// Colours are held as one packed ARGB int, and each channel is masked to its low eight bits,
    /// so Rgb(256, 0, 0) gives opaque black.
    /// </summary>
    public struct Color
    {
        private readonly int _argb;

        public Color(int argb) { _argb = argb; }

        public Color(int r, int g, int b) { _argb = Rgb(r, g, b)._argb; }

        public static readonly Color Black = new Color(unchecked((int)0xFF000000));
        public static readonly Color Red = new Color(unchecked((int)0xFFFF0000));
        public static readonly Color DarkRed = new Color(unchecked((int)0xFF8B0000));
        public static readonly Color DarkGreen = new Color(unchecked((int)0xFF006400));
        public static readonly Color Transparent = new Color(0);

        public int ToArgb() { return _argb; }

        public static Color Argb(int alpha, int red, int green, int blue)
        {
            return new Color((alpha & 0xFF) << 24 | (red & 0xFF) << 16 | (green & 0xFF) << 8 | (blue & 0xFF));
        }

        public static Color Rgb(int red, int green, int blue)
        {
            return new Color(unchecked((int)0xFF000000) | (red & 0xFF) << 16 | (green & 0xFF) << 8 | (blue & 0xFF));
        }

        public static implicit operator int(Color color) { return color._argb; }
    }
}
