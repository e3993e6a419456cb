/*
 * Reads an airport name record: a six-byte header, then Size - 6 bytes of UTF-8 text with NUL
 * characters removed. NodeSize is the number of bytes actually consumed.
 */
using System;
using System.Text;
using AcarsLib.SimObjects.BglReader.Utils;

namespace AcarsLib.SimObjects.BglReader.Records;

public class AirportName : BglNode
{
    #region Properties

    public ushort Id { get; set; }

    public int Size { get; set; }

    public string Name { get; set; }

    #endregion

    #region Constructor/Destructor

    public AirportName(BglFile bglFile, BglNode parentNode) : base(bglFile)
    {
        ParentNode = parentNode;
        DisplayLabel = "Name";
    }

    #endregion

    #region Methods

    #region Overriden from BglNode

    public override void Read()
    {
        var reader = _bglFile.FileReader;
        FilePosition = reader.BaseStream.Position;
        Id = reader.ReadUInt16();
        Size = reader.ReadInt32();

        // Size counts the header, so Size 14 yields 8 text bytes; trailing NUL padding is stripped
        // on the next line.
        Name = Encoding.UTF8.GetString(reader.ReadBytes(Size - 6));
        Name = Name.Replace("\0", "");

        NodeSize = reader.BaseStream.Position - FilePosition;
    }

    #endregion

    #endregion
}
