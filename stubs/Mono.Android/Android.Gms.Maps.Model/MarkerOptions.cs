// Stand-in for Google Play services maps (Xamarin.GooglePlayServices.Maps): Android.Gms.Maps.Model.MarkerOptions and
// Marker, a pin with position, title, snippet and icon.
namespace Android.Gms.Maps.Model
{
    /// <summary>
    /// A Marker copies the position, title and snippet of its options when it is added, and nothing
    /// is drawn.
    /// </summary>
    public class MarkerOptions : Java.Lang.Object
    {
        internal LatLng Position;
        internal string Title;
        internal string Snippet;
        internal BitmapDescriptor Icon;

        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
        public MarkerOptions SetSnippet(string snippet) { Snippet = snippet; return this; }
        public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
    }

    public class Marker : Java.Lang.Object
    {
        internal Marker(MarkerOptions options)
        {
            Position = options.Position;
            Title = options.Title;
            Snippet = options.Snippet;
        }

        public LatLng Position { get; private set; }
        public string Title { get; set; }
        public string Snippet { get; set; }
    }
}
