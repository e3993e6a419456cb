namespace AcarsLib.SimObjects.BglReader.Utils
{
    public class BoundBox
    {
        public double LeftLongitude { get; set; }

        public double RightLongitude { get; set; }

        public double LowerLatitude { get; set; }

        public double UpperLatitude { get; set; }
    }
}
