// Stand-in for the Android host (Mono.Android): Android.Locations (LocationManager, Location, ILocationListener,
// Criteria). The phone's position is the setting ANDROID_GPS_POSITION ("latitude,longitude" in degrees, with a dot,
// e.g. "-23.5505,-46.6333"): the providers are on and have it as a fresh fix, given as the last known location and
// sent once to each listener through the UI thread's queue. Without the setting they never get a fix.
using System;
using System.Collections.Generic;
using System.Globalization;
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
            new Handler(Looper.MainLooper).Post(delegate
            {
                Location posicao = GetLastKnownLocation(provider);
                bool ouvindo;
                lock (_ouvintes)
                    ouvindo = _ouvintes.Contains(listener);
                if (posicao != null && ouvindo)
                    listener.OnLocationChanged(posicao);
            });
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (_ouvintes)
                _ouvintes.Remove(listener);
        }

        // The position of the setting, fixed now; null without it.
        public Location GetLastKnownLocation(string provider)
        {
            string[] posicao = (System.Environment.GetEnvironmentVariable("ANDROID_GPS_POSITION") ?? "").Split(',');
            if (posicao.Length != 2)
                return null;
            return new Location
            {
                Latitude = double.Parse(posicao[0], CultureInfo.InvariantCulture),
                Longitude = double.Parse(posicao[1], CultureInfo.InvariantCulture),
                Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            };
        }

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
