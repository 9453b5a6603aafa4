// Stands in for Plugin.Geolocator and Plugin.Permissions: the position that the host or a test sets; permissions granted.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position)
        {
            Position = position;
        }

        public Position Position { get; }
    }
}

namespace Plugin.Geolocator
{
    public class Locator
    {
        private Position position;

        public event EventHandler<PositionEventArgs> PositionChanged;

        /// <summary>
        /// Always true here; the plugin reports whether location is really switched on.
        /// </summary>
        public bool IsGeolocationEnabled => true;

        public bool IsGeolocationAvailable => true;

        public bool IsListening { get; private set; }

        public double DesiredAccuracy { get; set; }

        /// <summary>
        /// Fails until SetPosition has been called and never reads a device, unlike the plugin.
        /// </summary>
        public Task<Position> GetPositionAsync()
        {
            return position == null ? Task.FromException<Position>(new InvalidOperationException("No position")) : Task.FromResult(position);
        }

        /// <summary>
        /// Only flips IsListening; both limits are ignored and PositionChanged fires only from
        /// SetPosition.
        /// </summary>
        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false)
        {
            IsListening = true;
            return Task.FromResult(true);
        }

        public Task<bool> StopListeningAsync()
        {
            IsListening = false;
            return Task.FromResult(true);
        }

        public void SetPosition(double latitude, double longitude)
        {
            position = new Position { Latitude = latitude, Longitude = longitude };
            PositionChanged?.Invoke(this, new PositionEventArgs(position));
        }
    }

    public static class CrossGeolocator
    {
        public static bool IsSupported => true;

        public static Locator Current { get; } = new Locator();
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Location
    }

    public enum PermissionStatus
    {
        Denied,
        Granted,
        Unknown
    }
}

namespace Plugin.Permissions
{
    public class Permissions
    {
        /// <summary>
        /// Everything reads as Granted, and no request ever prompts the user.
        /// </summary>
        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            return Task.FromResult(false);
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(Permission[] permissions)
        {
            var result = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
            {
                result[permission] = PermissionStatus.Granted;
            }
            return Task.FromResult(result);
        }
    }

    public static class CrossPermissions
    {
        public static Permissions Current { get; } = new Permissions();
    }
}
