// Stand-in for Google Play services maps (Xamarin.GooglePlayServices.Maps): Android.Gms.Maps.GoogleMap. There are no
// tiles here: the map keeps its markers, camera target and settings.
using System.Collections.Generic;
using Android.Gms.Maps.Model;

namespace Android.Gms.Maps
{
    public class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNormal = 1;
        public const int MapTypeSatellite = 2;

        private readonly List<Marker> _marcadores = new List<Marker>();

        public interface IInfoWindowAdapter
        {
            Android.Views.View GetInfoContents(Marker marker);
            Android.Views.View GetInfoWindow(Marker marker);
        }

        public int MapType { get; set; } = MapTypeNormal;

        public bool TrafficEnabled { get; set; }

        public UiSettings UiSettings { get; } = new UiSettings();

        /// <summary>
        /// The point the camera looks at; null before the first camera move.
        /// </summary>
        public LatLng CameraTarget { get; private set; }

        public IList<Marker> Marcadores { get { return _marcadores.AsReadOnly(); } }

        public Marker AddMarker(MarkerOptions options)
        {
            Marker marker = new Marker(options);
            _marcadores.Add(marker);
            return marker;
        }

        public void Clear() { _marcadores.Clear(); }

        public void AnimateCamera(CameraUpdate update) { CameraTarget = update.Target; }

        public void SetPadding(int left, int top, int right, int bottom) { }
    }
}
