// Stand-in for the Android host (Mono.Android): Android.Locations (LocationManager, Location, ILocationListener,
// Criteria). This machine has no GPS: the providers exist but never get a fix, so no location is ever known or sent.
using System.Collections.Generic;
using Android.OS;

namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        public const string PassiveProvider = "passive";

        internal static readonly LocationManager Instancia = new LocationManager();

        private readonly List<ILocationListener> _ouvintes = new List<ILocationListener>();

        public string GetBestProvider(Criteria criteria, bool enabledOnly) { return GpsProvider; }

        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            if (provider != GpsProvider && provider != NetworkProvider && provider != PassiveProvider)
                throw new Java.Lang.IllegalArgumentException("provider doesn't exist: " + provider);
            lock (_ouvintes)
                _ouvintes.Add(listener);
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (_ouvintes)
                _ouvintes.Remove(listener);
        }

        public Location GetLastKnownLocation(string provider) { return null; }

        // The providers are on; they just never get a fix.
        public bool IsProviderEnabled(string provider)
        {
            return provider == GpsProvider || provider == NetworkProvider || provider == PassiveProvider;
        }
    }

    public class Location : Java.Lang.Object
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public long Time { get; set; }
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2
    }

    public enum Accuracy
    {
        Fine = 1,
        Coarse = 2
    }

    public enum Power
    {
        Low = 1,
        Medium = 2,
        High = 3
    }

    public class Criteria : Java.Lang.Object
    {
        public Accuracy Accuracy { get; set; }

        public Power PowerRequirement { get; set; }
    }
}
