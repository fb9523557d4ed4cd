// Stand-in for Google Play services maps (Xamarin.GooglePlayServices.Maps): Android.Gms.Maps.SupportMapFragment, the
// fragment that shows a map; the map is handed to the callback on the UI thread's queue, as on a phone.
using Android.OS;

namespace Android.Gms.Maps
{
    public class SupportMapFragment : Android.Support.V4.App.Fragment
    {
        private GoogleMap _mapa;

        /// <summary>
        /// The map, once it was asked for.
        /// </summary>
        public GoogleMap Mapa { get { return _mapa; } }

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            if (_mapa == null)
                _mapa = new GoogleMap();
            new Handler(Looper.MainLooper).Post(delegate { callback.OnMapReady(_mapa); });
        }
    }
}
