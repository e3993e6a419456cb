/*
 * Builds scenery-object subsection bytes by hand and checks three things: a library object is read
 * together with the records attached after it, an unknown record between objects is passed over,
 * and an unrecognized name GUID gives the plain label.
 */
using AcarsLib.SimObjects.BglReader;
using AcarsLib.SimObjects.BglReader.Records;
using Xunit;
using static AcarsLib.Tests.BglWriter;

namespace AcarsLib.Tests;

public class LibraryObjectTests
{
    /// <summary>
    /// The test expects this GUID to resolve to the RotatingBeacon_Tower model name.
    /// </summary>
    public static readonly Guid Beacon = new("{A04B772A-6BBF-4103-B263-D479BCCE71F5}");
    private static readonly Guid Instance = new("{11111111-2222-3333-4444-555555555555}");
    private static readonly Guid AttachedInstance = new("{66666666-7777-8888-9999-AAAAAAAAAAAA}");

    /// <summary>
    /// The heading is a WORD fraction of a full turn, so 16384 of 65536 reads back as 90 degrees.
    /// </summary>
    public static byte[] LibraryObject(Guid name, ushort heading) => Hdr4(0x000B, w =>
    {
        w.Write(Lon(-122.3));
        w.Write(Lat(47.45));
        // The altitude is written as 12500 and read back as 12.5, so the stored value is divided
        // by 1000.
        w.Write(12500);
        w.Write((short) 0x0004);
        w.Write((ushort) 0);
        w.Write((ushort) 0);
        w.Write(heading);
        w.Write((ushort) 3);
        w.Write(new byte[] { 0xAB, 0xCD });
        w.Write(Instance.ToByteArray());
        w.Write(name.ToByteArray());
        w.Write(1.5f);
    });

    /// <summary>
    /// Three records that follow a library object: 0x1002, then 0x1003 carrying the attachment
    /// data, then an empty 0x1004 whose id the reader keeps as ThirdRecordId.
    /// </summary>
    private static readonly byte[] Attached = Hdr4(0x1002, w => w.Write(7))
        .Concat(Hdr4(0x1003, w =>
        {
            w.Write((ushort) 2);
            w.Write((ushort) 0);
            w.Write((ushort) 0);
            // Half of 65536, read back as a heading of 180 degrees.
            w.Write((ushort) 32768);
            w.Write(1f);
            w.Write(2f);
            w.Write(3f);
            w.Write(AttachedInstance.ToByteArray());
            w.Write((ushort) 100);
            w.Write((ushort) 5);
            // The test expects this byte to read back as the Military_Airport type.
            w.Write((byte) 0xF8);
            w.Write(new byte[3]);
            // The attachment point name fills a fixed 16 bytes padded with zero bytes, and the
            // reader returns it without the padding.
            w.Write("attachpt_light\0\0"u8.ToArray());
        }))
        .Concat(Hdr4(0x1004, _ => { }))
        .ToArray();

    [Fact]
    public void LibraryObjectsAreReadWithTheirAttachedObject()
    {
        // The 0x0099 record is not a library object and does not appear in Records. The second
        // object has the same flags as the first but nothing attached, and it reports
        // CannotHaveChildren as true.
        var data = LibraryObject(Beacon, 16384).Concat(Attached)
            .Concat(Hdr4(0x0099, w => w.Write(0L)))
            .Concat(LibraryObject(Guid.Empty, 0)).ToArray();

        using var bgl = new BglWriter().Section(0x25, data).Read();

        var subSection = Assert.IsAssignableFrom<ISubSection>(Assert.Single(bgl.Nodes));
        Assert.Equal(2, subSection.Records.Count);
        var first = Assert.IsType<LibraryObjectRecord>(subSection.Records[0]);
        var second = Assert.IsType<LibraryObjectRecord>(subSection.Records[1]);

        Assert.Equal("Library Object - RotatingBeacon_Tower", first.Name);
        Assert.Equal(-122.3, first.Longitude, 5);
        Assert.Equal(47.45, first.Latitude, 5);
        Assert.Equal(12.5, first.Altitude);
        Assert.Equal(90, first.Heading);
        Assert.Equal(1.5, first.Scale);
        Assert.Equal(Instance, first.InstanceId);
        Assert.Equal(Beacon, first.NameGuid);
        Assert.False(first.CannotHaveChildren);

        var attached = first.AttachedObj;
        Assert.Equal("attachpt_light", attached.AttachmentPointName);
        Assert.Equal(180, attached.Heading);
        Assert.Equal((1, 2, 3), (attached.BiasX, attached.BiasY, attached.BiasZ));
        Assert.Equal(AttachedInstance, attached.InstanceId);
        Assert.Equal(AttachedObject.AirportTypeEnum.Military_Airport, attached.AirportType);
        Assert.Equal(0x1004, attached.ThirdRecordId);

        Assert.Equal("Library Object", second.Name);
        Assert.Null(second.AttachedObj);
        Assert.True(second.CannotHaveChildren);
    }
}
