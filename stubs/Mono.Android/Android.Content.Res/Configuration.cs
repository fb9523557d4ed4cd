// Stand-in for the Android host (Mono.Android): Android.Content.Res.Configuration, ScreenLayout and Orientation; the
// stand-in's screen is a normal size phone screen held upright.
using System;

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public Configuration()
        {
            ScreenLayout = ScreenLayout.SizeNormal;
            Orientation = Orientation.Portrait;
        }

        public ScreenLayout ScreenLayout { get; set; }

        public Orientation Orientation { get; set; }
    }

    [Flags]
    public enum ScreenLayout
    {
        SizeUndefined = 0,
        SizeSmall = 1,
        SizeNormal = 2,
        SizeLarge = 3,
        SizeXlarge = 4,
        SizeMask = 15
    }

    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2
    }
}
