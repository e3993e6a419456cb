/*
 * Reads a tower record: a 16-bit value kept as SubSize, a byte holding the default-tower bit and
 * the size, an override-level byte, and then latitude, longitude and altitude stored as raw
 * doubles rather than as the packed dwords used by other records; finally it jumps to the record
 * end.
 */
using System.IO;

namespace AcarsLib.SimObjects.BglReader.Records
{
    public class AirportTower : BglNode
    {
        public AirportTower(BglFile bglFile, BglNode parentNode) : base(bglFile)
        { 
            ParentNode = parentNode;
            DisplayLabel = "Tower";
        }
        public ushort Id { get; set; }
        public int Size { get; set; }
        public int SubSize { get; set; }
        public int OverrideLevel { get; set; }
        public bool IsDefaultTower { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public OverrideSizeEnum OverrideSize { get; set; }

        public enum OverrideSizeEnum : int
        {
            None = 1,
            Small = 3,
            Medium = 5,
            Large = 7
        }

        #region Methods

        public override void Read()
        {

            BinaryReader fileReader = _bglFile.FileReader;

            FilePosition = fileReader.BaseStream.Position;

            Id = fileReader.ReadUInt16();

            NodeSize = Size = fileReader.ReadInt32();

            long endPos = FilePosition + NodeSize;

            SubSize = fileReader.ReadUInt16();

            byte subSizeByte = fileReader.ReadByte();

            // For example, byte 0x05 gives IsDefaultTower true and OverrideSize Medium, and 0x01
            // gives true and None.
            IsDefaultTower = ((subSizeByte & 0x01) == 0x01);

            // Bit 0 is also the default flag; every size value has it set, so it stays in the cast.
            OverrideSize = (OverrideSizeEnum) subSizeByte;

            OverrideLevel = fileReader.ReadByte();

            Latitude = fileReader.ReadDouble();
            Longitude = fileReader.ReadDouble();
            Altitude = fileReader.ReadDouble();

            // Skips any bytes of the record after the three doubles.
            fileReader.BaseStream.Position = endPos;
        }

        #endregion

    }
}
