// Stand-in for Plugin.Geolocator: the device's position is the host setting HAPPYMESSENGER_POSITION=lat,lng (default 41.0082,28.9784).
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new Geolocator();
    }

    class Geolocator : IGeolocator
    {
        Position last;

        public double DesiredAccuracy { get; set; } = 100;
        public bool IsGeolocationAvailable => true;
        public bool IsGeolocationEnabled => true;

        /// <summary>
        /// Gives null until GetPositionAsync has run, unlike the plugin, which returns the
        /// platform's cached fix.
        /// </summary>
        public Task<Position> GetLastKnownLocationAsync() => Task.FromResult(last);

        /// <summary>
        /// Ignores its timeout and token, which the plugin honours, and never fails.
        /// </summary>
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            var parts = (Environment.GetEnvironmentVariable("HAPPYMESSENGER_POSITION") ?? "41.0082,28.9784").Split(',');
            last = new Position(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
            return Task.FromResult(last);
        }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        Task<Position> GetLastKnownLocationAsync();
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }

    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }
}
