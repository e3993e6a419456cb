using AcarsLib.SimObjects.BglReader;

namespace AcarsLib.Tests;

/// <summary>
/// Writes small .bgl files for the tests: a header, the section table, one subsection entry per
/// section (16 bytes, or 20 when wide), then each subsection's data.
/// </summary>
public class BglWriter
{
    private readonly List<(uint Type, bool Wide, uint Qmid, byte[] Data)> _sections = new();

    public BglWriter Section(uint type, byte[] data, bool wide = false, uint qmid = 0)
    {
        _sections.Add((type, wide, qmid, data));
        return this;
    }

    public byte[] ToBytes()
    {
        var entry = 0x38 + 20 * _sections.Count;
        var data = entry + _sections.Sum(s => s.Wide ? 20 : 16);
        return Bytes(w =>
        {
            w.Write(0x19920201u);
            w.Write(0x38u);
            w.Write(0L);
            w.Write(0x08051803u);
            w.Write((uint) _sections.Count);
            w.Write(new byte[32]);

            foreach (var s in _sections)
            {
                w.Write(s.Type);
                w.Write(s.Wide ? 0x10001u : 1u);
                w.Write(1u);
                w.Write((uint) entry);
                w.Write(s.Wide ? 20u : 16u);
                entry += s.Wide ? 20 : 16;
            }

            foreach (var s in _sections)
            {
                w.Write(s.Qmid);
                if (s.Wide)
                    w.Write(0u);
                w.Write(1u);
                w.Write((uint) data);
                w.Write((uint) s.Data.Length);
                data += s.Data.Length;
            }

            foreach (var s in _sections)
                w.Write(s.Data);
        });
    }

    /// <summary>
    /// Writes the file and reads it through BglFile.
    /// </summary>
    public BglFile Read()
    {
        var path = Path.GetTempFileName();
        File.WriteAllBytes(path, ToBytes());
        var bglFile = new BglFile(path);
        bglFile.Read();
        return bglFile;
    }

    public static byte[] Bytes(Action<BinaryWriter> write)
    {
        var stream = new MemoryStream();
        using (var writer = new BinaryWriter(stream))
            write(writer);
        return stream.ToArray();
    }

    /// <summary>
    /// A record with a WORD id and a DWORD size that counts its 6 header bytes and its children.
    /// </summary>
    public static byte[] Hdr6(ushort id, Action<BinaryWriter> body, params byte[][] children)
    {
        var content = Bytes(body).Concat(children.SelectMany(c => c)).ToArray();
        return Bytes(w =>
        {
            w.Write(id);
            w.Write(6 + content.Length);
            w.Write(content);
        });
    }

    /// <summary>
    /// A scenery-object record with a WORD id and a WORD size that counts its 4 header bytes.
    /// </summary>
    public static byte[] Hdr4(ushort id, Action<BinaryWriter> body)
    {
        var content = Bytes(body);
        return Bytes(w =>
        {
            w.Write(id);
            w.Write((ushort) (4 + content.Length));
            w.Write(content);
        });
    }

    public static uint Lon(double longitude) => (uint) Math.Round((longitude + 180) * 3 * 0x10000000 / 360);

    public static uint Lat(double latitude) => (uint) Math.Round((90 - latitude) * 2 * 0x10000000 / 180);

    public static uint Ident(string ident)
    {
        uint value = 0;
        foreach (var c in ident)
            value = value * 38 + (uint) (char.IsDigit(c) ? c - '0' + 2 : c - 'A' + 12);
        return value << 5;
    }
}
