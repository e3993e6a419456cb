using System.IO;

namespace AcarsLib.SimObjects.BglReader.Utils
{
    /// <summary>
    /// Decodes the coordinate and ident encodings of .bgl records.
    /// </summary>
    public static class Utility
    {
        public static double LongitudeFromDword(uint value)
        {
            return value * 360.0 / (3 * 0x10000000) - 180;
        }

        public static double LatitudeFromDword(uint value)
        {
            return 90 - value * 180.0 / (2 * 0x10000000);
        }

        /// <summary>
        /// Base-38 ident, first character most significant: 0 is blank, 2..11 are '0'..'9' and
        /// 12..37 are 'A'..'Z'. Shifted idents sit 5 bits up.
        /// </summary>
        public static string DwordToICAO(uint value, bool shifted)
        {
            if (shifted)
                value >>= 5;

            var ident = "";
            for (; value > 0; value /= 38)
            {
                var c = (int) (value % 38);
                ident = (c < 2 ? ' ' : c < 12 ? (char) ('0' + c - 2) : (char) ('A' + c - 12)) + ident;
            }

            return ident.Trim();
        }

        /// <summary>
        /// Reads count (0 to 3) bytes little-endian into a uint.
        /// </summary>
        public static uint ReadToUint(BinaryReader reader, int count)
        {
            uint value = 0;
            for (var i = 0; i < count; i++)
                value |= (uint) reader.ReadByte() << (8 * i);

            return value;
        }
    }
}
