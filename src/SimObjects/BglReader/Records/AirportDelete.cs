using System.IO;

namespace AcarsLib.SimObjects.BglReader.Records
{
    /// <summary>
    /// Delete-airport record: flags and the counts of runways, starts and frequencies to delete,
    /// followed by 4-byte items that the record's size covers.
    /// </summary>
    public class AirportDelete : BglNode
    {
        public AirportDelete(BglFile bglFile, BglNode parentNode) : base(bglFile)
        {
            ParentNode = parentNode;
            DisplayLabel = "Delete Airport";
        }

        public ushort Id { get; set; }
        public int Size { get; set; }
        public ushort DeleteFlags { get; private set; }
        public int NbRunways { get; private set; }
        public int NbStarts { get; private set; }
        public int NbFrequencies { get; private set; }

        #region Methods

        public override void Read()
        {
            BinaryReader fileReader = _bglFile.FileReader;

            FilePosition = fileReader.BaseStream.Position;

            Id = fileReader.ReadUInt16();

            NodeSize = Size = fileReader.ReadInt32();

            DeleteFlags = fileReader.ReadUInt16();
            NbRunways = fileReader.ReadByte();
            NbStarts = fileReader.ReadByte();
            NbFrequencies = fileReader.ReadByte();

            fileReader.BaseStream.Position = FilePosition + NodeSize;
        }

        #endregion
    }
}
