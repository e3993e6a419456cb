/*
 * Decodes one runway record from a BGL file: everything after the 6-byte id and size header is
 * read into a buffer in one call, and its first 90 bytes are unpacked into properties, with helper
 * methods splitting the packed marking, lighting and pattern bytes. The stream is then set back to
 * the end of that fixed part. Each nested record up to the record end becomes a child node: ids 5
 * and 6 as offset thresholds, any other id as a generic node that is only skipped. Read expects
 * the stream to sit on the record's id.
 */
using AcarsLib.SimObjects.BglReader.Utils;
using System;
using System.ComponentModel;
using System.IO;

namespace AcarsLib.SimObjects.BglReader.Records
{
    public class AirportRunway : BglNode
    {
        public AirportRunway(BglFile bglFile, BglNode parentNode) : base(bglFile)
        {
            ParentNode = parentNode;
            DisplayLabel = "Runway";
            // Coloration is allocated here because Read copies the four colour bytes into this
            // existing array instead of replacing it.
            Coloration = new byte[4];
        }

        public ushort Id { get; set; }
        /// <summary>
        /// Size counts the whole record including its 6-byte id and size header, so the payload
        /// read by Read is Size - 6 bytes.
        /// </summary>
        public int Size { get; set; }


        public double Longitude
        { get; private set; }
        public double Latitude
        { get; private set; }
        public double Altitude                // Altitude                     data * 0.001
        { get; private set; }
        public float Heading
        { get; private set; }
        public Guid SurfaceGuid         // Surface Guid
        { get; private set; }
        public float Length
        { get; private set; }
        public float Width
        { get; private set; }
        public int PrimaryNumber               // Heading - Primary Number
        { get; private set; }
        public int SecondaryNumber             // Heading - Secondary Number
        { get; private set; }
        public RunwayDesignator PrimaryDesignator          // Primary Designator
        { get; private set; } = 0;
        public RunwayDesignator SecondaryDesignator         // Secondary Designator
        { get; private set; } = 0;
        public string PrimaryName
        { get; private set; }
        public string SecondaryName
        { get; private set; }
        public string PrimaryILSIdent          // Primary ILS Ident
        { get; private set; }
        public string SecondaryILSIdent        // Secondary ILS Ident
        { get; private set; }
        public double PatternAltitude          // Pattern Altitude
        { get; private set; }
        public RunwayPatternFlags PatternFlags              // Pattern Flags

        { get; private set; }
        public bool Transparent             // Transparent flag (Rwy_Bit7)  // Byte 0 of Var Data
        { get; private set; }
        public float FallOff { get; private set; }
        public float? RunwayDeformationAlt
        { get; private set; }
        public int NbDeformations
        { get; private set; }
        public RunwayLightsIntensity LightsEdge                    // Edge Lights                 0000 0011            // 1 = Low, 2 - Medium,  3 - High
        { get; private set; }
        public RunwayLightsIntensity LightsCenter                  // Center Lights               0000 1100            // 4 = Low , 8 - Medium, 12 - High
        { get; private set; }
        public bool LightCenterRed             // Center Red Lights           0001 0000            // 16 = center line colored red
        { get; set; }
        public byte[] Coloration                 // RGBA          Red/Green/Blue/Alpha
        { get; private set; }

        public AirportRunway.RunwayMarkings Markings           // Markings
        { get; set; }
        public bool GroundMerging
        { get; set; }
        public bool ExcludeVegetationAround
        { get; set; }

        /// <summary>
        /// These stay null unless Read finds a nested record with id 5 or 6.
        /// </summary>
        public AirportRwyOffsetThreshold PrimaryThreshold { get; set; } = null;
        public AirportRwyOffsetThreshold SecondaryThreshold { get; set; } = null;


        /// <summary>
        /// setLights maps the 2-bit field values 1, 2 and 3 to Low, Medium and High, so High is
        /// stored as 4, not as the raw field value 3.
        /// </summary>
        [Flags()]
        public enum RunwayLightsIntensity : int
        {
            [Description("")] None = 0,
            [Description("Low")] Low = 1,
            [Description("Medium")] Medium = 2,
            [Description("High")] High = 4,
        }

        /// <summary>
        /// Values are the raw designator bytes at buffer offsets 3 and 5; in Read, Water and None
        /// add no letter to the runway name.
        /// </summary>
        public enum RunwayDesignator : int
        {
            [Description("")] None = 0,
            [Description("Left")] Left = 1,
            [Description("Right")] Right = 2,
            [Description("Center")] Center = 3,
            [Description("Water")] Water = 4,
            [Description("A")] A = 5,
            [Description("B")] B = 6,
        }

        /// <summary>
        /// Here a set bit means enabled, while setPattern reads a record byte in which a cleared
        /// bit means enabled.
        /// </summary>
        [Flags()]
        public enum RunwayPatternFlags : int
        {
            PrimaryTakeOff = 0x01,
            PrimaryLanding = 0x02,
            PrimaryPatternLeft = 0x04,
            PrimaryPatternRight = 0x08,
            SecondaryTakeOff = 0x10,
            SecondaryLanding = 0x20,
            SecondaryPatternLeft = 0x40,
            SecondaryPatternRight = 0x80,
        }

        /// <summary>
        /// Bits 0-15 come from buffer bytes 42 and 43 and bits 21-23 from the top three bits of
        /// byte 44; bits 16-20 share byte 44 with the light settings and are masked off in
        /// setMarkings.
        /// </summary>
        [Flags()]
        public enum RunwayMarkings : int
        {
            None = 0x00,
            Edges = 0x01,
            Threshold = 0x02,
            FixedDistance = 0x04,
            Touchdown = 0x08,
            Dashes = 0x10,
            Ident = 0x20,
            Precision = 0x40,
            EdgePavement = 0x80,
            SingleEnd = 0x100,
            PrimaryClosed = 0x200,
            SecondaryClosed = 0x400,
            PrimaryStol = 0x800,
            SecondaryStol = 0x1000,
            AlternateThreshold = 0x2000,
            AlternateFixedDistance = 0x4000,
            AlternateTouchdown = 0x8000,
            AlternatePrecision = 0x200000,
            LeadingZeroIdent = 0x400000,
            NoThresholdEndArrows = 0x800000,
        }

        public override void Read()
        {
            BinaryReader fileReader = _bglFile.FileReader;

            // FilePosition is taken before the header so that both the record end (FilePosition +
            // NodeSize) and the start of nested records (FilePosition + 96) can be worked out from
            // it.
            FilePosition = fileReader.BaseStream.Position;

            Id = fileReader.ReadUInt16();

            NodeSize = Size = fileReader.ReadInt32();

            long nodeEndPosForward = FilePosition + NodeSize;

            // This reads the rest of the record, nested records included, so every fixed offset
            // below is 6 less than the same offset counted from the record start.
            byte[] recordBuffer = fileReader.ReadBytes(Size - 6);

            Transparent = ((recordBuffer[0] & (1 << 7)) == (1 << 7)) ? true : false;

            NbDeformations = recordBuffer[1];
            PrimaryNumber = recordBuffer[2];
            PrimaryDesignator = (RunwayDesignator)recordBuffer[3];
            SecondaryNumber = recordBuffer[4];
            SecondaryDesignator = (RunwayDesignator)recordBuffer[5];
            // Example: PrimaryNumber 9 with Left and SecondaryNumber 27 with Right give "09L" and
            // "27R" and the label "Runway 09L - 27R"; Water or None leave the suffix empty, so
            // runway 18 on water shows as "18".
            string desigLeft = "";

            switch (PrimaryDesignator)
            {
                case RunwayDesignator.Left:
                    desigLeft = "L";
                    break;

                case RunwayDesignator.Right:
                    desigLeft = "R";
                    break;

                case RunwayDesignator.Center:
                    desigLeft = "C";
                    break;

                case RunwayDesignator.A:
                    desigLeft = "A";
                    break;

                case RunwayDesignator.B:
                    desigLeft = "B";
                    break;
            }

            string desigRight = "";

            switch (SecondaryDesignator)
            {
                case RunwayDesignator.Left:
                    desigRight = "L";
                    break;

                case RunwayDesignator.Right:
                    desigRight = "R";
                    break;

                case RunwayDesignator.Center:
                    desigRight = "C";
                    break;

                case RunwayDesignator.A:
                    desigRight = "A";
                    break;

                case RunwayDesignator.B:
                    desigRight = "B";
                    break;
            }

            DisplayLabel = $"Runway {PrimaryNumber:D2}{desigLeft} - {SecondaryNumber:D2}{desigRight}";

            PrimaryName = $"{PrimaryNumber:D2}{desigLeft}";
            SecondaryName = $"{SecondaryNumber:D2}{desigRight}";
            
            // Both ILS idents are packed dwords at buffer offsets 6 and 10, decoded by
            // Utility.DwordToICAO.
            PrimaryILSIdent = Utility.DwordToICAO(BitConverter.ToUInt32(recordBuffer, 6), false);
            SecondaryILSIdent = Utility.DwordToICAO(BitConverter.ToUInt32(recordBuffer, 10), false);
            Longitude = Utility.LongitudeFromDword(BitConverter.ToUInt32(recordBuffer, 14));
            Latitude = Utility.LatitudeFromDword(BitConverter.ToUInt32(recordBuffer, 18));
            // Altitude is a signed integer divided by 1000, so 152400 becomes 152.4.
            Altitude = BitConverter.ToInt32(recordBuffer, 22) / 1000.0;
            Length = BitConverter.ToSingle(recordBuffer, 26);
            Width = BitConverter.ToSingle(recordBuffer, 30);
            Heading = BitConverter.ToSingle(recordBuffer, 34);
            PatternAltitude = BitConverter.ToSingle(recordBuffer, 38);

            // setMarkings and setLights both read byte 44: its low five bits hold the lights and
            // its top three bits hold markings.
            setMarkings(recordBuffer);

            // Lights
            setLights(recordBuffer[44]);

            // Pattern
            setPattern(recordBuffer[45]);

            // Bits 6 and 7 of byte 45 are inverted: a set bit gives false and a cleared bit gives
            // true; setPattern uses only bits 0-5 of the same byte.
            GroundMerging = ((recordBuffer[45] & (1 << 6)) == (1 << 6)) ? false : true;
            ExcludeVegetationAround = ((recordBuffer[45] & (1 << 7)) == (1 << 7)) ? false : true;

            FallOff = BitConverter.ToSingle(recordBuffer, 66);

            byte[] GuidData = new byte[16];
            Array.Copy(recordBuffer, 70, GuidData, 0, 16);
            // Guid(byte[]) needs exactly 16 bytes, here copied from buffer offsets 70-85.
            SurfaceGuid = new(GuidData);

            // Fills the array made in the constructor with buffer bytes 86-89.
            Array.Copy(recordBuffer, 86, Coloration, 0, 4);

            // Read the subdata

            fileReader.BaseStream.Position = FilePosition + 96;

            // ReadBytes has already moved the stream past the whole record, so the position is set
            // back to FilePosition + 96 (6 header bytes plus 90 fixed bytes), and this loop then
            // walks the nested records until it reaches the record end.
            while (fileReader.BaseStream.Position < nodeEndPosForward)
            {
                // The id is peeked and the stream stepped back 2 bytes so that whichever node
                // reads the record sees its full header.
                ushort nextSubNodeId = fileReader.ReadUInt16();
                fileReader.BaseStream.Position -= 2;

                switch (nextSubNodeId)
                {
                    case 5:
                    case 6:
                        var subNode = new AirportRwyOffsetThreshold(_bglFile, this);
                        subNode.Read();

                        // Any threshold that is not primary goes to SecondaryThreshold; a later
                        // record with the same id replaces the earlier one in the property, but
                        // every threshold is still added to ChildNodes in file order.
                        if (subNode.IsPrimary == true)
                        {
                            PrimaryThreshold = subNode;
                        }
                        else
                        {
                            SecondaryThreshold = subNode;
                        }

                        ChildNodes.Add(subNode);
                        break;

                    default:

                        // Unknown nested records are kept as generic nodes labelled by hex id, so
                        // id 0x0C gives "Runway_SubNode_0C", and are passed over by reading
                        // NodeSize - 6 bytes after their header.
                        var localNode = new BglNode(_bglFile);
                        localNode.ParentNode = this;
                        localNode.FilePosition = fileReader.BaseStream.Position;

                        nextSubNodeId = fileReader.ReadUInt16();
                        localNode.DisplayLabel = $"Runway_SubNode_{nextSubNodeId:X2}";
                        localNode.NodeSize = fileReader.ReadInt32();
                        fileReader.ReadBytes((int)localNode.NodeSize - 6);
                        ChildNodes.Add(localNode);
                        break;
                }
            }
        }

        /// <summary>
        /// Bits 0-1 hold the edge level and bits 2-3 the centre level, where 0 means none; for
        /// example 0x0D gives edge Low (0x01) and centre High (0x0C), and with bit 4 clear it
        /// leaves LightCenterRed as it was.
        /// </summary>
        private void setLights(byte lightsBytes)
        {
            LightsEdge = RunwayLightsIntensity.None;
            LightsCenter = RunwayLightsIntensity.None;

            if ((lightsBytes & 0x03) == 0x01)
            {
                LightsEdge = RunwayLightsIntensity.Low;
            }
            else if ((lightsBytes & 0x03) == 0x02)
            {
                LightsEdge = RunwayLightsIntensity.Medium;
            }
            else if ((lightsBytes & 0x03) == 0x03)
            {
                LightsEdge = RunwayLightsIntensity.High;
            }

            if ((lightsBytes & 0x0C) == 0x04)
            {
                LightsCenter = RunwayLightsIntensity.Low;
            }
            else if ((lightsBytes & 0x0C) == 0x08)
            {
                LightsCenter = RunwayLightsIntensity.Medium;
            }
            else if ((lightsBytes & 0x0C) == 0x0C)
            {
                LightsCenter = RunwayLightsIntensity.High;
            }

            if ((lightsBytes & 0x10) == 0x10)
            {
                LightCenterRed = true;
            }
        }

        /// <summary>
        /// In the record, a cleared bit enables take-off or landing for a runway end, and bits 2
        /// and 5 choose a left (clear) or right (set) pattern; for example 0x04 opens both ends for
        /// take-off and landing, with the primary pattern right and the secondary pattern left.
        /// </summary>
        private void setPattern(byte patternByte)
        {
            // Starts from no flags, so the plain assignment of PrimaryTakeOff below has the same
            // effect as OR-ing it in.
            PatternFlags = 0;

            if ((patternByte & 0x01) == 0)
            {
                PatternFlags = RunwayPatternFlags.PrimaryTakeOff;
            }

            if ((patternByte & 0x02) == 0)
            {
                PatternFlags |= RunwayPatternFlags.PrimaryLanding;
            }

            if ((patternByte & 0x04) == 0)
            {
                PatternFlags |= RunwayPatternFlags.PrimaryPatternLeft;
            }
            else
            {
                PatternFlags |= RunwayPatternFlags.PrimaryPatternRight;
            }

            if ((patternByte & 0x08) == 0)
            {
                PatternFlags |= RunwayPatternFlags.SecondaryTakeOff;
            }

            if ((patternByte & 0x10) == 0)
            {
                PatternFlags |= RunwayPatternFlags.SecondaryLanding;
            }

            if ((patternByte & 0x20) == 0)
            {
                PatternFlags |= RunwayPatternFlags.SecondaryPatternLeft;
            }
            else
            {
                PatternFlags |= RunwayPatternFlags.SecondaryPatternRight;
            }
        }

        /// <summary>
        /// Builds a little-endian 24-bit value from buffer bytes 42-44; for example bytes 0x03,
        /// 0x02, 0x25 give 0x250203, and the mask 0xE0FFFF leaves 0x200203, which is Edges,
        /// Threshold, PrimaryClosed and AlternatePrecision.
        /// </summary>
        private void setMarkings(byte[] recordBuffer)
        {
            int marksInt = recordBuffer[42] + 0x100 * (recordBuffer[43] + 0x100 * recordBuffer[44]);

            Markings = (AirportRunway.RunwayMarkings)(marksInt & 0xE0FFFF);
        }
    }
}
