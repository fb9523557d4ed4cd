// Stand-in for Google Play services maps (Xamarin.GooglePlayServices.Maps): Android.Gms.Maps.IOnMapReadyCallback.
namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }
}
