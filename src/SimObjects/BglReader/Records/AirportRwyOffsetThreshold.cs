/*
 * Reads a runway offset-threshold record, which AirportRunway creates for nested ids 5 and 6 and
 * files as primary or secondary according to IsPrimary. It keeps the surface GUID, length and
 * width, and it leaves the stream at the record end.
 */
using System;
using System.IO;
using AcarsLib.SimObjects.BglReader.Utils;

namespace AcarsLib.SimObjects.BglReader.Records
{
    public class AirportRwyOffsetThreshold : BglNode
    {
        // Id = 0x05 : Primary  runway offset threshold
        // Id = 0x06 : Secondary runway offset threshold

        public AirportRwyOffsetThreshold(BglFile bglFile, BglNode parentNode) : base(bglFile)
        {
            ParentNode = parentNode;
            DisplayLabel = "OffsetThreshold";
        }
        public ushort Id { get; set; }
        public int Size { get; set; }

        public bool IsPrimary {get; set; }
        public bool IsSecondary { get; set; }

        public Guid SurfaceGuid
        { get; private set; }
        public float Length
        { get; private set; }
        public float Width
        { get; private set; }

        #region Methods

        public override void Read()
        {
            BinaryReader fileReader = _bglFile.FileReader;

            FilePosition = fileReader.BaseStream.Position;

            Id = fileReader.ReadUInt16();

            NodeSize = Size = fileReader.ReadInt32();

            // Any other id leaves both flags false.
            if (Id == 5)
            {
                IsPrimary = true;
                IsSecondary = false;
            }
            else if (Id == 6)
            {
                IsPrimary = false;
                IsSecondary = true;
            }

            // Buffer bytes 0-1 are skipped; the GUID sits at offsets 2-17, the length at 18 and
            // the width at 22.
            byte[] recordBuffer = fileReader.ReadBytes(Size - 6);

            byte[] GuidData = new byte[16];
            Array.Copy(recordBuffer, 2, GuidData, 0, 16);

            SurfaceGuid = new(GuidData);

            Length = BitConverter.ToSingle(recordBuffer, 18);
            Width = BitConverter.ToSingle(recordBuffer, 22);

            // Moves to FilePosition + NodeSize so that the parent's loop continues at the next
            // nested record.
            fileReader.BaseStream.Position = FilePosition + NodeSize;
        }
        #endregion
    }
}
