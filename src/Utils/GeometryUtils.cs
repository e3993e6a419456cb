/*
 * Compares a user's heading and position against runways. Headings are wrapped into 0–360, and two
 * directions are compared by the smaller angle between them. The distance to a runway's side edge
 * is estimated by sampling that edge with SplitLine and keeping the nearest sample.
 */
using System;
using AcarsLib.SimObjects;
using AcarsLib.Utils.Data;

namespace AcarsLib.Utils
{
    public static class GeometryUtils
    {
        public const int SplitLinePoints = 15;

        public static int NormalizeHeading(double heading)
        {
            return NormalizeHeading((int) heading);
        }

        public static int NormalizeHeading(int heading)
        {
            // The double overload truncates before wrapping. 370 gives 10 and -30 gives 330, while
            // 360 is returned unchanged and -360 gives 0.
            var n = heading;
            while (n > 360)
                n -= 360;

            while (n < 0)
                n += 360;

            return n;
        }

        public static bool FacingGeneralDirection(double heading, double userHeading, int arc = 90)
        {
            var a = arc / 2;
            // Wraps the raw difference into 0–180. For 350 and 10, |10-350| = 340, |340-180| = 160
            // and 180-160 = 20, which is within the default half-arc of 45. Integer division
            // rounds an odd arc's half down.
            return Math.Abs(180 - Math.Abs(Math.Abs(userHeading - heading) - 180)) <= a;
        }


        // Calculate a user's distance to the edges of the runway, basically 
        // if the user is off to the left or right off a runway
        public static double DistanceToEdges(FSUIPC.FsLatLonPoint location, FsRunway runway)
        {
            var u = new GeoCoordinatePortable.GeoCoordinate(location.Latitude.DecimalDegrees, location.Longitude.DecimalDegrees);

            var left = u.GetDistanceTo(runway.GeoBounds[0]);
            var right = u.GetDistanceTo(runway.GeoBounds[1]);

            // The bound farther from the user picks the edge to measure. If the user is farther
            // from bound 0, the edge from bound 1 to 2 is used; otherwise the edge from bound 0 to
            // 3 is used.
            if (left > right)
            {
                var split = SplitLine(runway.GeoBounds[1], runway.GeoBounds[2], SplitLinePoints);
                var r = u.GetDistanceTo(split[0]);
                foreach (var c in split)
                {
                    var d = u.GetDistanceTo(c);
                    if (d < r)
                        r = d;
                }

                return r;
            }

            {
                var split = SplitLine(runway.GeoBounds[0], runway.GeoBounds[3], SplitLinePoints);
                var r = u.GetDistanceTo(split[0]);
                foreach (var c in split)
                {
                    var d = u.GetDistanceTo(c);
                    if (d < r)
                        r = d;
                }

                return r;
            }
        }

        /*
         * 
         * Courtesy of: https://stackoverflow.com/a/12302708
         */
        public static GeoCoordinatePortable.GeoCoordinate[] SplitLine(GeoCoordinatePortable.GeoCoordinate p1, GeoCoordinatePortable.GeoCoordinate p2,
            int count)
        {
            // Holds count points interpolated from p1 toward p2, then p1 and p2 in the last two
            // slots. With count 15 there are 17 entries, and p1 sits at both index 0 and index 15.
            var points = new GeoCoordinatePortable.GeoCoordinate[count + 2];

            for (var i = 0; i < count; i++)
                points[i] = new GeoCoordinatePortable.GeoCoordinate(p1.Latitude + i * (p2.Latitude - p1.Latitude) / count,
                    p1.Longitude + i * (p2.Longitude - p1.Longitude) / count);

            points[count] = p1;
            points[++count] = p2;

            return points;
        }
    }
}
