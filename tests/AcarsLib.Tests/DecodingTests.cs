/*
 * Pins the BGL decoding helpers: ICAO idents packed into a DWORD, coordinate DWORDs, short
 * little-endian reads from a stream, and the bounds of a QMID cell.
 */
using AcarsLib.SimObjects.BglReader.Utils;
using Xunit;

namespace AcarsLib.Tests;

public class DecodingTests
{
    [Fact]
    public void IdentsDecodeShiftedAndUnshifted()
    {
        // The flag picks between the shifted and the unshifted packing, and the same decoder gives
        // both a four-letter and a two-character ident.
        Assert.Equal("KSEA", Utility.DwordToICAO(0x0262E680, true));
        Assert.Equal("K1", Utility.DwordToICAO(0x347, false));
    }

    [Fact]
    public void CoordinatesDecode()
    {
        Assert.Equal(-122.311778, Utility.LongitudeFromDword(0x07B11760), 5);
        Assert.Equal(47.449889, Utility.LatitudeFromDword(0x079080B9), 5);
    }

    [Fact]
    public void ReadToUintReadsZeroToThreeBytesLittleEndian()
    {
        using var reader = new BinaryReader(new MemoryStream(new byte[] { 1, 2, 3, 4, 5, 6 }));

        // Each read continues from the stream position. A count of zero consumes nothing, so the
        // next read still starts at 01; the 2-byte read then takes 02 03 and gives 0x0302, and the
        // 3-byte read takes 04 05 06 and gives 0x060504.
        Assert.Equal(0u, Utility.ReadToUint(reader, 0));
        Assert.Equal(0x01u, Utility.ReadToUint(reader, 1));
        Assert.Equal(0x0302u, Utility.ReadToUint(reader, 2));
        Assert.Equal(0x060504u, Utility.ReadToUint(reader, 3));
    }

    [Theory]
    [InlineData(0x000207E8u, -75.0, -73.125)]
    [InlineData(0x000207E9u, -73.125, -71.25)]
    public void QmidGivesItsCellBox(uint qmid, double west, double east)
    {
        // The two QMIDs differ by one and give neighbouring cells, each 1.875 degrees wide, in the
        // same 46.40625 to 47.8125 latitude band.
        var box = new Qmid(qmid).GetBoundingCoordinates();

        Assert.Equal(west, box.LeftLongitude, 9);
        Assert.Equal(east, box.RightLongitude, 9);
        Assert.Equal(46.40625, box.LowerLatitude, 9);
        Assert.Equal(47.8125, box.UpperLatitude, 9);
    }
}
