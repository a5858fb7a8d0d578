/*
 * Converts a geolocator plugin Position into the map's GeographicLocation, keeping its latitude,
 * longitude and timestamp.
 */
namespace NorneVia.DeviceManagers {
	public static class LocationExtensions {
		public static NorneVia.ViewControls.Tordenia.CustomMap.GeographicLocation ToGeographicLocation (this Plugin.Geolocator.Abstractions.Position position) {
			// A null position maps to null rather than throwing.
			if (position == null) {
				return null;
			}
			return new NorneVia.ViewControls.Tordenia.CustomMap.GeographicLocation(position.Latitude, position.Longitude) { Timestamp = position.Timestamp };
		}
	}
}
