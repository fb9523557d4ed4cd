// Stand-in for Google Play services maps (Xamarin.GooglePlayServices.Maps): Android.Gms.Maps.Model.BitmapDescriptor and
// BitmapDescriptorFactory, a marker icon named by its drawable id.
namespace Android.Gms.Maps.Model
{
    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(int resourceId) { ResourceId = resourceId; }

        internal int ResourceId { get; private set; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromResource(int resourceId) { return new BitmapDescriptor(resourceId); }
    }
}
