// Stand-in for FSUIPC.FsLatLonPoint from the FSUIPC client library, which NuGet does not serve: a
// latitude/longitude pair in decimal degrees, with only the members that AcarsLib calls.
namespace FSUIPC
{
    public struct FsLatitude
    {
        public FsLatitude(double decimalDegrees)
        {
            DecimalDegrees = decimalDegrees;
        }

        public double DecimalDegrees { get; }
    }

    public struct FsLongitude
    {
        public FsLongitude(double decimalDegrees)
        {
            DecimalDegrees = decimalDegrees;
        }

        public double DecimalDegrees { get; }
    }

    public struct FsLatLonPoint
    {
        public FsLatLonPoint(FsLatitude latitude, FsLongitude longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public FsLatitude Latitude { get; }

        public FsLongitude Longitude { get; }
    }
}
