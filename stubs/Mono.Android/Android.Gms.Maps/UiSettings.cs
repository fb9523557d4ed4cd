// Stand-in for Google Play services maps (Xamarin.GooglePlayServices.Maps): Android.Gms.Maps.UiSettings.
namespace Android.Gms.Maps
{
    public class UiSettings : Java.Lang.Object
    {
        public bool ZoomControlsEnabled { get; set; }
    }
}
