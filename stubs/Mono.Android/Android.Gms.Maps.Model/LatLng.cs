// Stand-in for Google Play services maps (Xamarin.GooglePlayServices.Maps): Android.Gms.Maps.Model.LatLng.
namespace Android.Gms.Maps.Model
{
    /// <summary>
    /// Values are kept as given in this stub, unlike Google's LatLng, which clamps latitude to ±90
    /// and wraps longitude into -180..180.
    /// </summary>
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
    }
}
