using NorneVia.ViewControls.Tordenia.CustomMap;
using System;
using System.Threading.Tasks;

namespace NorneVia.DeviceManagers
{
    public interface ILocationTracker
    {
        /// <summary>
        /// Returns void despite the Async name, so callers cannot await the permission result.
        /// </summary>
        void RequestLocationPermissionAsync();
        Task<GeographicLocation> GetCurrentLocation();

        //Start Listening for Changes to position
        Task StartListening();

        //Stop Listening for Changes to position
        Task StopListening();

        /// <summary>
        /// Raised with each new position after StartListening.
        /// </summary>
        event EventHandler<GeographicLocation> PositionChanged;

        /// <summary>
        /// Carries a text description of a location failure.
        /// </summary>
        event EventHandler<string> PositionError;
    }
}
