// Stand-in for Plugin.Geolocator (CrossGeolocator): the device's location, read from $SELNONIX_POSITION ("lat,lon", invariant culture) at each call; geolocation is unavailable when it is unset.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        /// <summary>
        /// Always true here, whereas the plugin reports whether the platform supports geolocation.
        /// </summary>
        public static bool IsSupported => true;

        public static IGeolocator Current { get; } = new GeolocatorDevice();
    }

    internal class GeolocatorDevice : IGeolocator
    {
        public double DesiredAccuracy { get; set; }

        public bool IsGeolocationAvailable => Leggi() != null;

        public Task<Position> GetLastKnownLocationAsync() => Task.FromResult(Leggi());

        /// <summary>
        /// The timeout, cancellation token, heading flag and DesiredAccuracy are all ignored,
        /// unlike the plugin. With no position set, this throws at the call itself instead of
        /// returning a faulted task.
        /// </summary>
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            Position posizione = Leggi();
            if (posizione == null)
            {
                throw new InvalidOperationException("Geolocation is unavailable: SELNONIX_POSITION is not set.");
            }
            return Task.FromResult(posizione);
        }

        private static Position Leggi()
        {
            string valore = Environment.GetEnvironmentVariable("SELNONIX_POSITION");
            if (string.IsNullOrWhiteSpace(valore))
            {
                return null;
            }
            string[] parti = valore.Split(',');
            if (parti.Length != 2)
            {
                throw new FormatException("SELNONIX_POSITION must be \"lat,lon\": " + valore);
            }
            return new Position(double.Parse(parti[0].Trim(), CultureInfo.InvariantCulture), double.Parse(parti[1].Trim(), CultureInfo.InvariantCulture));
        }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsGeolocationAvailable { get; }
        Task<Position> GetLastKnownLocationAsync();
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }

    public class Position
    {
        internal Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }
}
