namespace AcarsLib.SimObjects.BglReader.Utils
{
    /// <summary>
    /// A cell of the QMID grid: at level L, 2^L x 2^L cells over a 480 x 360 degree plane from
    /// 180 W, 90 N.
    /// </summary>
    public class Qmid
    {
        private readonly uint _value;

        public Qmid(uint value)
        {
            _value = value;
        }

        /// <summary>
        /// The highest set bit is a marker at 2L+1; below it bit 2i is bit i of u (column) and bit
        /// 2i+1 is bit i of v (row).
        /// </summary>
        public BoundBox GetBoundingCoordinates()
        {
            var marker = 31;
            while (marker > 0 && (_value >> marker) == 0)
                marker--;

            var level = (marker - 1) / 2;
            uint u = 0, v = 0;
            for (var i = 0; i < level; i++)
            {
                u |= ((_value >> (2 * i)) & 1) << i;
                v |= ((_value >> (2 * i + 1)) & 1) << i;
            }

            var width = 480.0 / (1 << level);
            var height = 360.0 / (1 << level);
            var box = new BoundBox
            {
                LeftLongitude = -180 + u * width,
                UpperLatitude = 90 - v * height
            };
            box.RightLongitude = box.LeftLongitude + width;
            box.LowerLatitude = box.UpperLatitude - height;
            return box;
        }
    }
}
