/*
 * Builds a vector subsection by hand (a header, an attribute block, a road and a shoreline) and
 * checks that the reader ties each shape to its attribute entries, resolves known GUIDs to names,
 * and turns packed point values into degrees within the cell. It also calls the method 1 point
 * decoder directly on raw bytes.
 */
using AcarsLib.SimObjects.BglReader.Records;
using AcarsLib.SimObjects.BglReader.Utils;
using Xunit;
using static AcarsLib.Tests.BglWriter;

namespace AcarsLib.Tests;

public class VectorTests
{
    // Level 11, u = 448, v = 240: longitude -75 to -74.765625, latitude 47.63671875 to 47.8125.
    public const uint Cell = 0x0081FA00;
    private static readonly Guid Roads = new("{560FA8E6-723D-407D-B730-AE08039102A5}");
    private static readonly Guid Texture = new("{1B6A15BB-05FB-4401-A8D1-BB520E84904C}");
    private static readonly Guid Shorelines = new("{0CBC8FAD-DF73-40A1-AD2B-FE62F8004F6F}");
    private static readonly Guid Perennial = new("{CB2D5672-CCBC-429B-BA43-2EA24E37EF4C}");
    /// <summary>
    /// The test expects Perennial to resolve to a texture name, while RoadClass is only echoed back
    /// as the road's Guid field.
    /// </summary>
    private static readonly Guid RoadClass = new("{0A0B0C0D-1111-2222-3333-444455556666}");

    /// <summary>
    /// The subsection data: header, an attribute block of Roads (offset 0), Texture (36) and
    /// Shorelines (72, data not a GUID) entries, then a road and a shoreline.
    /// </summary>
    public static byte[] VectorData()
    {
        var block = Bytes(w =>
        {
            // Each entry is a 16-byte GUID, a 4-byte length and 16 data bytes, 36 bytes in all.
            // That gives the offsets 0, 36 and 72 the shapes refer back to; the Shorelines entry
            // is last, so its shorter data shifts nothing.
            foreach (var (type, data) in new[] { (Roads, RoadClass.ToByteArray()), (Texture, Perennial.ToByteArray()), (Shorelines, new byte[4]) })
            {
                w.Write(type.ToByteArray());
                w.Write(data.Length);
                w.Write(data);
            }
        });
        return Bytes(w =>
        {
            w.Write(0u);
            w.Write(Cell);
            w.Write(0u);
            w.Write(2u);
            w.Write(block.Length);
            w.Write(new byte[12]);
            w.Write(block);

            // Road: one polyline of two points in method 2, 15-bit values.
            w.Write(1);
            w.Write(2u);
            // The road cites two attribute entries, at offsets 0 and 36, so it gets both the road
            // GUID and the texture fields.
            w.Write((short) 2);
            w.Write(0u);
            w.Write(36u);
            w.Write(2);
            w.Write((byte) 0);
            w.Write((byte) 2);
            w.Write((byte) 15);
            // Four 15-bit values are packed low to high in one ulong. Each is a fraction of 0x8000
            // across the cell, longitude from the west edge and latitude from the south edge. For
            // example, 0x4000 is half of 0.234375 degrees, giving -74.8828125, and 0x2000 is a
            // quarter of 0.17578125 above 47.63671875, giving 47.6806640625.
            w.Write(0x4000UL | 0x2000UL << 15 | 0x6000UL << 30 | 0x1000UL << 45);

            // Shoreline: one polyline of two raw points (method 0) with an altitude each.
            w.Write(1);
            w.Write(3u);
            w.Write((short) 1);
            w.Write(72u);
            w.Write(2);
            w.Write((byte) 1);
            w.Write((byte) 0);
            // The raw values 0 and 0x8000 land exactly on the cell's south-west and north-east
            // corners.
            w.Write(new[] { 0u, 0u, 0x8000u, 0x8000u }.SelectMany(BitConverter.GetBytes).ToArray());
            // One float altitude per point follows the coordinates.
            w.Write(1.5f);
            w.Write(2.5f);
        });
    }

    private static void AssertPoints(double[] expected, VectorShape shape)
    {
        var points = Assert.IsType<VectorPolyLine>(Assert.Single(shape.ChildNodes)).Points;
        Assert.Equal(expected, points.SelectMany(p => new[] { p.LongitudeDeg, p.LatitudeDeg }));
    }

    [Fact]
    public void VectorShapesAreReadWithTheirAttributesAndPoints()
    {
        using var bgl = new BglWriter().Section(0x65, VectorData(), qmid: Cell).Read();

        var attributes = Assert.IsType<VectorAttributes>(Assert.Single(bgl.Nodes));
        // The entries come back keyed by their offsets, and the four-byte Shorelines payload
        // leaves Item4 null instead of a GUID.
        Assert.Equal(new uint[] { 0, 36, 72 }, attributes.Attributes.Select(a => a.Item1));
        Assert.Null(attributes.Attributes[2].Item4);
        var road = Assert.IsType<VectorShape>(attributes.ChildNodes[0]);
        var shore = Assert.IsType<VectorShape>(attributes.ChildNodes[1]);

        Assert.Equal(VectorShape.VectorTypeEnum.Roads, road.VectorType);
        Assert.Equal(" - Roads", road.DisplayLabel);
        Assert.Equal(RoadClass.ToString(), road.AttributeFields["Guid"]);
        Assert.Equal("{CB2D5672-CCBC-429B-BA43-2EA24E37EF4C}", road.AttributeFields["TextureGuid"]);
        Assert.Equal("Hydro_Polygons_Default_Perennial", road.AttributeFields["TextureName"]);
        AssertPoints(new[] { -74.8828125, 47.6806640625, -74.82421875, 47.65869140625 }, road);

        Assert.Equal(VectorShape.VectorTypeEnum.Shorelines, shore.VectorType);
        Assert.Equal(" - Shorelines", shore.DisplayLabel);
        AssertPoints(new[] { -75, 47.63671875, -74.765625, 47.8125 }, shore);
        Assert.Equal(new[] { 1.5, 2.5 }, ((VectorPolyLine) shore.ChildNodes[0]).Altitudes);
        // With its points on both corners, the shoreline's box equals the whole cell.
        Assert.Equal((-75, -74.765625, 47.63671875, 47.8125),
            (shore.Box.LeftLongitude, shore.Box.RightLongitude, shore.Box.LowerLatitude, shore.Box.UpperLatitude));
    }

    [Fact]
    public void Method1DecodesATwoPointLineFromItsStartAndDifference()
    {
        var bytes = new[] { 100u, 200u, 5u, 7u, 0u }.SelectMany(BitConverter.GetBytes).ToArray();

        // The second point is the start (100, 200) plus the difference (5, 7), which gives 105,
        // 207.
        Assert.Equal(new uint[] { 100, 200, 105, 207 }, VectorPolyLine.decodeMethod1FromBytes(2, bytes));

        // Header bits 1 and 0x70 ask for a 23-bit read that takes its last byte from the buffer's end.
        bytes = new[] { 100u, 200u, 5u, 7u, 5u }.SelectMany(BitConverter.GetBytes).Concat(new byte[] { 0x01, 0x70, 0, 0, 0 }).ToArray();

        // The third point adds the same difference once more, giving 110, 214.
        Assert.Equal(new uint[] { 100, 200, 105, 207, 110, 214 }, VectorPolyLine.decodeMethod1FromBytes(3, bytes));
    }
}
