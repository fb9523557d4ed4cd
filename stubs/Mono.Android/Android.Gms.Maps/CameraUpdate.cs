// Stand-in for Google Play services maps (Xamarin.GooglePlayServices.Maps): Android.Gms.Maps.CameraUpdate and
// CameraUpdateFactory, a move of the camera to a point.
using Android.Gms.Maps.Model;

namespace Android.Gms.Maps
{
    public sealed class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(LatLng target) { Target = target; }

        internal LatLng Target { get; private set; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLng(LatLng latLng) { return new CameraUpdate(latLng); }
    }
}
