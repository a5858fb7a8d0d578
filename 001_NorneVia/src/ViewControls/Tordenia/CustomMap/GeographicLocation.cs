/*
 * Holds a latitude/longitude pair that the constructor keeps in range, with value equality and
 * degree-minute-second text output. The static helpers take a list of RoutePoint values and return
 * its centre as a GeographicLocation. Its ZoomDistance is set to the haversine distance in metres
 * from that centre to the largest latitude and longitude found. One helper uses the bounding-box
 * midpoint; the other averages the points as vectors on a sphere. GeoUtils moves coordinates by a
 * number of metres and builds a five-point square test route.
 */
using NorneVia.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorneVia.ViewControls.Tordenia.CustomMap
{
    /// <summary>
    /// Represents a location.
    /// </summary>
    public class GeographicLocation
    {
        /// <summary>
        /// Gets the latitude.
        /// </summary>
        public double Latitude { get; private set; }

        /// <summary>
        /// Gets the longitude.
        /// </summary>
        public double Longitude { get; private set; }

        /// <summary>
        /// Timestamp starts at DateTimeOffset.MinValue. ZoomDistance starts at 1000, and the centre
        /// helpers replace it with a GetDistance result in metres.
        /// </summary>
        public DateTimeOffset Timestamp { get; set; } = System.DateTimeOffset.MinValue;
        public double ZoomDistance { get; set; } = 1000d;


        /// <summary>
        /// Initializes a new instance of the <see cref="GeographicLocation"/> class with
        /// latitude and longitude.
        /// </summary>
        public GeographicLocation(double latitude, double longitude)
        {
            // Latitude is held to -90..90, so 95 becomes 90; longitude wraps around the globe
            // into -180..180, so -190 becomes 170, and values in range stay exactly as given.
            this.Latitude = Math.Max(-90.0, Math.Min(90.0, latitude));
            this.Longitude = Math.IEEERemainder(longitude, 360.0);
        }

        /// <summary>
        /// Exact double comparison: the coordinates must match bit for bit after clamping and
        /// wrapping, and a subclass instance never equals a base instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (obj.GetType() != this.GetType())
                return false;

            var g2 = (GeographicLocation)obj;
            return this.Latitude == g2.Latitude && this.Longitude == g2.Longitude;
        }

        /// <summary>
        /// The same fields as Equals feed the hash, so equal locations always hash alike;
        /// multiplication binds tighter than XOR here.
        /// </summary>
        public override int GetHashCode() => this.Latitude.GetHashCode() * 397 ^ this.Longitude.GetHashCode();
        /// <summary>
        /// The static object.Equals returns true for two nulls and false for one null, and
        /// otherwise calls the override above.
        /// </summary>
        public static bool operator ==(GeographicLocation left, GeographicLocation right) => Equals(left, right);
        public static bool operator !=(GeographicLocation left, GeographicLocation right) => !Equals(left, right);
        public override string ToString() => DMS(this.Latitude, this.Longitude);

        /// <summary>
        /// Truncates to whole degrees and minutes and rounds the seconds: 12.5 gives 12°30′0″. A
        /// rounded 60 seconds carries over, so 12.99999 gives 59.964 seconds, which rounds to 60
        /// and ends as 13°0′0″.
        /// </summary>
        public static string DMS(double decimalDegrees)
        {
            var degrees = (int)(decimalDegrees);
            decimalDegrees -= degrees;
            decimalDegrees *= 60;
            var minutes = (int)(decimalDegrees);
            decimalDegrees -= minutes;
            decimalDegrees *= 60;
            var seconds = (int)(Math.Round(decimalDegrees));
            if (seconds == 60)
            {
                seconds = 0;
                minutes++;
                if (minutes == 60)
                {
                    minutes = 0;
                    degrees++;
                }
            }

            return $"{degrees}°{minutes}′{seconds}″";
        }

        /// <summary>
        /// Each value is formatted by absolute size, and its sign picks the hemisphere, with zero
        /// counting as N or E: (-33.5, 151.25) gives 33°30′0″S 151°15′0″E.
        /// </summary>
        public static string DMS(double latitude, double longitude) =>
            $"{DMS(System.Math.Abs(latitude))}{(latitude >= 0 ? "N" : "S")} {DMS(System.Math.Abs(longitude))}{(longitude >= 0 ? "E" : "W")}";


        /// <summary>
        /// Skips null points and takes the middle of the bounding box: latitudes 10..20 and
        /// longitudes 30..40 give a centre of 15, 35. Zoom is the distance from that centre to the
        /// (maxLat, maxLong) corner.
        /// </summary>
        public static GeographicLocation GetCentralGeoCoordinateSimple(IList<RoutePoint> geoCoordinates)
        {
            double minLat, maxLat, minLong, maxLong;
            maxLat = maxLong = double.MinValue;
            minLat = minLong = double.MaxValue;

            foreach (var item in geoCoordinates)
            {
                if (item != null)
                {
                    if (item.Latitude > maxLat) maxLat = item.Latitude;
                    if (item.Latitude < minLat) minLat = item.Latitude;

                    if (item.Longitude > maxLong) maxLong = item.Longitude;
                    if (item.Longitude < minLong) minLong = item.Longitude;
                }

            }

            double centralLat = minLat + (maxLat - minLat) / 2;
            double centralLong = minLong + (maxLong - minLong) / 2;

            double calcZoom = GetDistance(centralLat, centralLong, maxLat, maxLong);

            return new GeographicLocation(centralLat, centralLong) { ZoomDistance = calcZoom };
        }

        /// <summary>
        /// A single point is returned with the default ZoomDistance of 1000. More points are turned
        /// into unit vectors and summed, so points at longitudes 179 and -179 on the equator
        /// average to 180 rather than 0.
        /// </summary>
        public static GeographicLocation GetCentralGeoCoordinate(IList<RoutePoint> geoCoordinates)
        {
            if (geoCoordinates.Count == 1)
                return new GeographicLocation(geoCoordinates.First().Latitude, geoCoordinates.First().Longitude);

            double x, y, z;

            x = y = z = 0;

            double maxLat, maxLong;
            maxLat = maxLong = double.MinValue;

            foreach (var item in geoCoordinates)
            {
                if (item != null)
                {
                    var lat = item.Latitude;
                    var lon = item.Longitude;
                    if (lat > maxLat) maxLat = lat;
                    if (lon > maxLong) maxLong = lon;

                    var la = lat * Math.PI / 180;
                    var lo = lon * Math.PI / 180;

                    x += Math.Cos(la) * Math.Cos(lo);
                    y += Math.Cos(la) * Math.Sin(lo);
                    z += Math.Sin(la);
                }
            }

            var total = geoCoordinates.Count;

            x /= total;
            y /= total;
            z /= total;

            // Atan2 turns the averaged vector back into a longitude in -π..π and a latitude from z
            // against the horizontal length, both converted to degrees below.
            var centralLongitude = Math.Atan2(y, x);
            var centralSquareRoot = Math.Sqrt(x * x + y * y);
            var centralLatitude = Math.Atan2(z, centralSquareRoot);

            double calcZoom = GetDistance(centralLatitude * 180 / Math.PI,
                            centralLongitude * 180 / Math.PI, maxLat, maxLong);

            return new GeographicLocation(centralLatitude * 180 / Math.PI, centralLongitude * 180 / Math.PI) { ZoomDistance = calcZoom };
        }

        /// <summary>
        /// Haversine great-circle distance on a sphere of radius 6,371,000 m, returned in metres;
        /// one degree of latitude along a meridian comes to about 111,195 m.
        /// </summary>
        public static double GetDistance(double lat1, double lon1, double lat2, double lon2)
        {

            int R = 6371000;

            double rlat1 = DegreeToRadian(lat1);
            double rlat2 = DegreeToRadian(lat2);
            double difflat = DegreeToRadian(lat2 - lat1);
            double difflon = DegreeToRadian(lon2 - lon1);

            double a = Math.Sin(difflat / 2) * Math.Sin(difflat / 2) + Math.Cos(rlat1) * Math.Cos(rlat2) * Math.Sin(difflon / 2) * Math.Sin(difflon / 2);
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return R * c;
        }

        static double DegreeToRadian(double angle)
        {
            return Math.PI * angle / 180.0;
        }
    }

    /// <summary>
    /// Shifts coordinates by a distance in metres using the 6,378,137 m radius. A 1000 m shift in
    /// latitude adds about 0.00898 degrees; the longitude shift is divided by cos(latitude), so at
    /// latitude 60 it is twice as large.
    /// </summary>
    public static class GeoUtils
    {
        static double _earthRadius = 6378137.0; //WGS-84 Earth radius
        public static double AddMetersToLongitude(double latitude, double longitude, double meters) =>
            longitude + (meters / _earthRadius) * (180.0 / Math.PI) / Math.Cos(latitude * Math.PI / 180.0);

        public static double AddMetersToLatitude(double latitude, double meters)
            => latitude + (meters / _earthRadius) * (180.0 / Math.PI);

        //for testing only
        public static Route GetSquareRoute(double minLat, double minLong, double maxLat, double maxLong)
        {
            // Five points walk the corners in order and repeat the first corner at the end to
            // close the square; every point carries RouteId -1.
            return
                new Route
                {
                    RouteId = -1,
                    RouteName = "test",
                    RoutePath = "test",
                    RoutePoints = new Helpers.ObservableRangeCollection<RoutePoint>()
                    {
                        new RoutePoint
                        {
                            RouteId = -1, RoutePointId = 1, PointIndex = 1,
                            Latitude = minLat,Longitude = minLong
                        },
                        new RoutePoint
                        {
                            RouteId = -1, RoutePointId = 2, PointIndex = 2,
                            Latitude = maxLat,Longitude = minLong
                        },new RoutePoint
                        {
                            RouteId = -1, RoutePointId = 3, PointIndex = 3,
                            Latitude = maxLat,Longitude = maxLong
                        },new RoutePoint
                        {
                            RouteId = -1, RoutePointId = 4, PointIndex = 4,
                            Latitude = minLat,Longitude = maxLong
                        },new RoutePoint
                        {
                            RouteId = -1, RoutePointId = 5, PointIndex = 5,
                            Latitude = minLat,Longitude = minLong
                        }
                    }
                };
        }

    }
}
