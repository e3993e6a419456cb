/*
 * Reads a runway start record. The runway number and a start-type byte build a label such as
 * "04L", and position, altitude and heading are unpacked from fixed buffer offsets. The whole
 * payload is read in one call, so the stream ends at the record end.
 */
using System;
using System.IO;
using AcarsLib.SimObjects.BglReader.Utils;

namespace AcarsLib.SimObjects.BglReader.Records
{
    public class AirportRwyStart : BglNode
    {

        public AirportRwyStart(BglFile bglFile, BglNode parentNode) : base(bglFile)
        {
            ParentNode = parentNode;
            DisplayLabel = "Runway Start";
        }

        public ushort Id { get; set; }
        public int Size { get; set; }

        public int RunwayNumber { get; set; }
        /// <summary>
        /// StartType keeps the full byte, so a byte with both side bits (0x03) is stored as LEFT |
        /// RIGHT, and bits outside the named values stay as they are.
        /// </summary>
        public StartTypeEnum StartType { get; set; }
        public double Longitude
        { get; private set; }
        public double Latitude
        { get; private set; }
        public double Altitude
        { get; private set; }
        public double Heading
        { get; private set; }


        [Flags()]
        public enum StartTypeEnum : int
        {
            NONE = 0x00,
            LEFT = 0x01,
            RIGHT = 0x02,
            RUNWAY = 0x10,
            WATER = 0x20
        }

        #region Methods

        public override void Read()
        {
            BinaryReader fileReader = _bglFile.FileReader;

            FilePosition = fileReader.BaseStream.Position;

            Id = fileReader.ReadUInt16();

            NodeSize = Size = fileReader.ReadInt32();

            byte[] recordBuffer = fileReader.ReadBytes(Size - 6);

            RunwayNumber = recordBuffer[0];
            DisplayLabel = RunwayNumber.ToString("D2");

            StartType = (StartTypeEnum)recordBuffer[1];

            // Both side bits set means centre: number 4 with byte 0x13 gives "04C", with 0x11
            // gives "04L", and with 0x10 gives just "04".
            if ((recordBuffer[1] & 0x03) == 0x03)
            {
                DisplayLabel += "C";
            }
            else
            {
                if ((StartType & StartTypeEnum.LEFT) == StartTypeEnum.LEFT)
                { DisplayLabel += "L"; }
                if ((StartType & StartTypeEnum.RIGHT) == StartTypeEnum.RIGHT)
                { DisplayLabel += "R"; }

            }


            Longitude = Utility.LongitudeFromDword(BitConverter.ToUInt32(recordBuffer, 2));
            Latitude = Utility.LatitudeFromDword(BitConverter.ToUInt32(recordBuffer, 6));
            // Altitude is a signed integer divided by 1000, so 10000 becomes 10.0; the heading is
            // a float at offset 14.
            Altitude = BitConverter.ToInt32(recordBuffer, 10) / 1000.0;
            Heading = BitConverter.ToSingle(recordBuffer, 14);

        }

        #endregion
    }
}
