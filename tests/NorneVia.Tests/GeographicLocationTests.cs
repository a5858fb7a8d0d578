/*
 * Checks the centre and zoom distance computed for a square route south and west of zero, and how
 * coordinates are brought back onto the globe.
 */
using NorneVia.ViewControls.Tordenia.CustomMap;
using Xunit;

namespace NorneVia.Tests
{
    public class GeographicLocationTests
    {
        [Fact]
        public void A_route_south_and_west_of_zero_is_centred_and_zoomed_on_its_own_points_and_coordinates_stay_on_the_globe()
        {
            var points = GeoUtils.GetSquareRoute(-20, -50, -10, -40).RoutePoints;

            var simple = GeographicLocation.GetCentralGeoCoordinateSimple(points);
            var spherical = GeographicLocation.GetCentralGeoCoordinate(points);

            // The simple centre is the midpoint of -20..-10 and -50..-40, which is (-15, -45). Its
            // zoom distance is the distance from there to the corner (-10, -40).
            Assert.Equal((-15d, -45d), (simple.Latitude, simple.Longitude));
            Assert.Equal(GeographicLocation.GetDistance(-15, -45, -10, -40), simple.ZoomDistance);
            Assert.Equal(GeographicLocation.GetDistance(spherical.Latitude, spherical.Longitude, -10, -40), spherical.ZoomDistance);
            // A longitude of -190 wraps by 360 to 170. A latitude of 90 stays as it is and keeps
            // its longitude.
            Assert.Equal(170d, new GeographicLocation(0, -190).Longitude);
            Assert.Equal(90d, new GeographicLocation(90, 14.406).Latitude);
            Assert.Equal(14.406, new GeographicLocation(90, 14.406).Longitude);
        }
    }
}
