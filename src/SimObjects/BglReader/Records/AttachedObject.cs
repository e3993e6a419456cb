/*
 * Reads an attached-object block made of three back-to-back sub-records, each starting with a
 * 16-bit id and a 16-bit size that counts its own 4-byte header. The first and third are kept as
 * raw bytes. The second holds the placement values, an airport-type byte, three bytes kept only as
 * hex text, and the attachment point name. Unlike the BglNode records, it takes the reader as an
 * argument and builds no child nodes.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using AcarsLib.SimObjects.BglReader.Utils;

namespace AcarsLib.SimObjects.BglReader.Records
{
    public class AttachedObject
    {

        public enum AirportTypeEnum : int
        {
            Unknown = 0,
            Civilian_Airport = 1,
            Civilian_Heliport = 2,
            Civilian_SeaBase = 3,
            Military_Airport = 4,
            Military_Heliport = 5,
            Military_SeaBase = 6
        }

        /// <summary>
        /// Set to the block's start position at the beginning of Read.
        /// </summary>
        private long _nodeStartPosition = 0x00;
        public ushort FirstRecordId { get; private set; }
        public short FirstRecordSize { get; private set; }

        public ushort SecondRecordId { get; private set; }
        public short SecondRecordSize { get; private set; }

        public ushort AttachPointOffset { get; private set; }
        public double Pitch { get; private set; }
        public double Bank { get; private set; }
        public double Heading { get; private set; }

        public double BiasX { get; private set; }
        public double BiasY { get; private set; }
        public double BiasZ { get; private set; }

        public Guid InstanceId { get; private set; }

        public ushort Probability { get; private set; }
        public ushort Randomness { get; private set; }

        /// <summary>
        /// Stays Unknown unless the second sub-record has a body and its type byte is one the
        /// switch maps.
        /// </summary>
        public AirportTypeEnum AirportType { get; private set; } = AirportTypeEnum.Unknown;

        // Unknown Values
        public string Unknown1 { get; private set; }
        public string Unknown2 { get; private set; }

        public string AttachmentPointName { get; private set; }
        public byte[] FirstRecord { get; private set; }

        public ushort ThirdRecordId { get; private set; }
        public short ThirdRecordSize { get; private set; }
        public byte[] ThirdRecord { get; private set; }

        public void Read(BinaryReader fileReader)
        {
            _nodeStartPosition = fileReader.BaseStream.Position;

            FirstRecordId = fileReader.ReadUInt16();
            FirstRecordSize = fileReader.ReadInt16();

            // A size of 4 or less means the sub-record has no body, and FirstRecord stays null.
            if (FirstRecordSize - 4 > 0)
            {
                FirstRecord = fileReader.ReadBytes(FirstRecordSize - 4);
            }

            SecondRecordId = fileReader.ReadUInt16();
            SecondRecordSize = fileReader.ReadInt16();

            if (SecondRecordSize - 4 > 0)
            {
                AttachPointOffset = fileReader.ReadUInt16();
                // Angles are 16-bit fractions of a full turn, so 16384 * 360 / 65536 = 90.0.
                Pitch = fileReader.ReadUInt16() * 360.0 / 65536.0;
                Bank = fileReader.ReadUInt16() * 360.0 / 65536.0;
                Heading = fileReader.ReadUInt16() * 360.0 / 65536.0;
                BiasX = fileReader.ReadSingle(); // m
                BiasY = fileReader.ReadSingle(); // m
                BiasZ = fileReader.ReadSingle(); // m
                InstanceId = new Guid(fileReader.ReadBytes(16));
                Probability = fileReader.ReadUInt16();
                Randomness = fileReader.ReadUInt16();

                var valByte = fileReader.ReadByte();
                // Bytes 0xF5 to 0xFA map in order to the six named types, and any other byte gives
                // Unknown.
                switch (valByte)
                {
                    case 0xF5:
                        AirportType = AirportTypeEnum.Civilian_Airport;
                        break;
                    case 0xF6:
                        AirportType = AirportTypeEnum.Civilian_Heliport;
                        break;
                    case 0xF7:
                        AirportType = AirportTypeEnum.Civilian_SeaBase;
                        break;
                    case 0xF8:
                        AirportType = AirportTypeEnum.Military_Airport;
                        break;
                    case 0xF9:
                        AirportType = AirportTypeEnum.Military_Heliport;
                        break;
                    case 0xFA:
                        AirportType = AirportTypeEnum.Military_SeaBase;
                        break;
                    default:
                        AirportType = AirportTypeEnum.Unknown;
                        break;
                }

                valByte = fileReader.ReadByte();

                // Kept as two hex digits, so 0x0A becomes "0A"; Unknown2 likewise joins two bytes
                // as "12 34".
                Unknown1 = valByte.ToString("X2");

                var rawVal = fileReader.ReadBytes(2);

                Unknown2 = $"{rawVal[0]:X2} {rawVal[1]:X2}";

                // The fixed fields take 44 bytes after the 4-byte header, so the name fills the
                // remaining SecondRecordSize - 48 bytes, and NUL padding is removed from the ASCII
                // text.
                AttachmentPointName = Encoding.ASCII.GetString(fileReader.ReadBytes(SecondRecordSize - 48)).Replace("\0", "");
            }


            ThirdRecordId = fileReader.ReadUInt16();
            ThirdRecordSize = fileReader.ReadInt16();

            // As with the first sub-record, a body is read only when the size exceeds 4; otherwise
            // ThirdRecord stays null.
            if (ThirdRecordSize - 4 > 0)
            {
                ThirdRecord = fileReader.ReadBytes(ThirdRecordSize - 4);
            }
        }
    }
}
