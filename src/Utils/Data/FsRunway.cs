using GeoCoordinatePortable;

namespace AcarsLib.Utils.Data
{
    public class FsRunway
    {
        /// <summary>
        /// The four corners: 0 start-left, 1 start-right, 2 end-right, 3 end-left.
        /// </summary>
        public GeoCoordinate[] GeoBounds { get; set; }
    }
}
