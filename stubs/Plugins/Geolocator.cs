// Stand-in for Plugin.Geolocator (not served here): the device's position, which the phone
// stand-in sets with SetPosition, and its listening state; with the location permission denied
// (Permissions stand-in) it refuses as unauthorized.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        /// <summary>
        /// Fixed true here, while the real plugin reports false on platforms it does not support.
        /// </summary>
        public static bool IsSupported => true;

        public static GeolocatorImplementation Current { get; } = new GeolocatorImplementation();
    }

    public class GeolocatorImplementation
    {
        Position _position;

        public event EventHandler<PositionEventArgs> PositionChanged;
        public event EventHandler<PositionErrorEventArgs> PositionError;

        /// <summary>
        /// Fixed true here, while the real plugin reports whether the device has a location
        /// provider.
        /// </summary>
        public bool IsGeolocationAvailable => true;
        public bool IsGeolocationEnabled { get; set; } = true;
        public bool IsListening { get; private set; }
        public double DesiredAccuracy { get; set; } = 100;

        /// <summary>
        /// The phone stand-in's side: the device measured a new position.
        /// </summary>
        public void SetPosition(double latitude, double longitude)
        {
            _position = new Position { Latitude = latitude, Longitude = longitude, Timestamp = DateTimeOffset.Now };
            if (IsListening)
            {
                PositionChanged?.Invoke(this, new PositionEventArgs(_position));
            }
        }

        /// <summary>
        /// The phone stand-in's side: the device could not measure its position.
        /// </summary>
        public void Fail(GeolocationError error)
        {
            PositionError?.Invoke(this, new PositionErrorEventArgs(error));
        }

        static void CheckPermission()
        {
            if (Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Permissions.Abstractions.Permission.Location).Result == Permissions.Abstractions.PermissionStatus.Denied)
            {
                throw new GeolocationException(GeolocationError.Unauthorized);
            }
        }

        public Task<Position> GetLastKnownLocationAsync()
        {
            CheckPermission();
            return Task.FromResult(_position);
        }

        /// <summary>
        /// Timeout, token and includeHeading are ignored here and the last set position comes back
        /// at once, while the real plugin waits for a fresh fix within the timeout and stops on
        /// cancellation.
        /// </summary>
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            CheckPermission();
            if (_position == null)
            {
                throw new GeolocationException(GeolocationError.PositionUnavailable);
            }
            return Task.FromResult(_position);
        }

        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null)
        {
            CheckPermission();
            IsListening = true;
            return Task.FromResult(true);
        }

        public Task<bool> StopListeningAsync()
        {
            IsListening = false;
            return Task.FromResult(true);
        }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position)
        {
            Position = position;
        }

        public Position Position { get; }
    }

    public enum GeolocationError
    {
        PositionUnavailable,
        Unauthorized
    }

    public class PositionErrorEventArgs : EventArgs
    {
        public PositionErrorEventArgs(GeolocationError error)
        {
            Error = error;
        }

        public GeolocationError Error { get; }
    }

    public class GeolocationException : Exception
    {
        public GeolocationException(GeolocationError error) : base(error.ToString())
        {
        }
    }

    public class ListenerSettings
    {
        public float? DeferralDistanceMeters { get; set; }
        public TimeSpan? DeferralTime { get; set; }
    }
}
