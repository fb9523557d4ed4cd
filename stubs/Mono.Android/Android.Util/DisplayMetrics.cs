// Stand-in for the Android host (Mono.Android): Android.Util.DisplayMetrics and ComplexUnitType; the stand-in's screen
// is the fixed phone screen of Display (480 x 800 pixels, 240 dots an inch, 1.5 pixels a dp).
namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public DisplayMetrics()
        {
            WidthPixels = 480;
            HeightPixels = 800;
            Density = 1.5f;
            Xdpi = 240;
        }

        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }

        public float Density { get; set; }

        public float Xdpi { get; set; }
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5
    }
}
