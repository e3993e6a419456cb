namespace AcarsLib.SimObjects.BglReader.Utils
{
    public class Coordinates
    {
        public double LongitudeDeg { get; set; }

        public double LatitudeDeg { get; set; }
    }
}
