// Stand-in for GeoCoordinatePortable.GeoCoordinate, which NuGet does not serve: a point in decimal
// degrees and its great-circle distance to another point on a spherical earth.
using System;

namespace GeoCoordinatePortable
{
    public class GeoCoordinate
    {
        private const double EarthRadiusMetres = 6371000;

        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        /// <summary>
        /// Great-circle distance in metres (haversine formula).
        /// </summary>
        public double GetDistanceTo(GeoCoordinate other)
        {
            var lat1 = Latitude * Math.PI / 180;
            var lat2 = other.Latitude * Math.PI / 180;
            var dLat = lat2 - lat1;
            var dLon = (other.Longitude - Longitude) * Math.PI / 180;
            var a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLon / 2), 2);
            return 2 * EarthRadiusMetres * Math.Asin(Math.Sqrt(a));
        }
    }
}
