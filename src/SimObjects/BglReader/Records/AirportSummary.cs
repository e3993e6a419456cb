/*
 * Reads an airport summary record field by field straight from the stream. The first fields hold
 * availability flags, position, idents and runway data, and the last is a fuel dword that is split
 * twice: once into the HasJetFuel and HasAvGas bits and once into per-grade entries in
 * FuelAvailability. After the last field the stream jumps to the record end, which skips any later
 * bytes. This node takes no parent in its constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AcarsLib.SimObjects.BglReader.Utils;

namespace AcarsLib.SimObjects.BglReader.Records
{
    public class AirportSummary : BglNode
    {
        public AirportSummary(BglFile bglFile) : base(bglFile)
        {
            // FuelAvailability is created only here and filled with Dictionary.Add during Read, so
            // a second Read on the same instance throws if any grade it adds is already present.
            FuelAvailability = new Dictionary<string, AirportSummary.FuelAvailabilityEnum>();
        }
        public ushort Id { get; set; }
        /// <summary>
        /// Size includes the 6-byte id and size header.
        /// </summary>
        public int Size { get; set; }
        
        public double Longitude
            { get; private set; }
        public double Latitude
            { get; private set; }
        public double Altitude
            { get; private set; }
        public string Icao
            { get; private set; }
        public string RegionIdent
            { get; private set; }
        public float MagneticVariation
            { get; private set; }
        public float MaxRunwayLength
            { get; private set; }
        public float RunwayHeading
            { get; private set; }
        public bool HasJetFuel
            { get; private set; }
        public bool HasAvGas
            { get; private set; } 
        /// <summary>
        /// Holds the raw flags as read; their bits match AirportAvailabilityEnum, and
        /// parseAvailabilityFlags turns them into names.
        /// </summary>
        public ushort AvailabilityFlags
        {
            get; set;
        }

        public Dictionary<string, FuelAvailabilityEnum> FuelAvailability { get; private set; }


        /// <summary>
        /// Values are the 2-bit field values that parseFuelFlags extracts for each grade.
        /// </summary>
        public enum FuelAvailabilityEnum : int
        {
            No = 0x00,
            Unknown = 0x01,
            PriorRequest = 0x02,
            Yes = 0x03
        }

        /// <summary>
        /// Bits 0x0008 and 0x0010 have no name here and are ignored by parseAvailabilityFlags.
        /// </summary>
        [Flags]
        public enum AirportAvailabilityEnum : int
        {
            Tower = 0x0001,
            Asphalt_Concrete = 0x0002,
            WaterOnly = 0x0004,
            GPS_Approach = 0x0020,
            VOR_Approach = 0x0040,
            NDB_Approach = 0x0080,
            ILS_Approach = 0x0100,
            LOC_Approach = 0x0200,
            SDF_Approach = 0x0400,
            LDA_Approach = 0x0800,
            VORDME_Approach = 0x1000,
            NDBDME_Approach = 0x2000,
            RNAV_Approach = 0x4000,
            LOCBC_Approach = 0x8000
        }


        #region Methods

        public override void Read()
        {
            BinaryReader fileReader = _bglFile.FileReader;

            FilePosition = fileReader.BaseStream.Position;

            Id = fileReader.ReadUInt16();
            Size = fileReader.ReadInt32();
            // endPos is computed after the 6 header bytes have been read, so it equals
            // FilePosition + Size.
            long endPos = fileReader.BaseStream.Position + Size - 2 - 4;

            AvailabilityFlags = fileReader.ReadUInt16();
            Longitude = Utility.LongitudeFromDword(fileReader.ReadUInt32());
            Latitude = Utility.LatitudeFromDword(fileReader.ReadUInt32());
            Altitude = fileReader.ReadInt32() / 1000.0;

            Icao = Utility.DwordToICAO(fileReader.ReadUInt32(), true);
            DisplayLabel = Icao;
            RegionIdent = Utility.DwordToICAO(fileReader.ReadUInt32(), true);
            MagneticVariation = fileReader.ReadSingle();
            // Values above 180 are wrapped to the negative side, so 357.5 becomes -2.5.
            if (MagneticVariation > 180)
            { MagneticVariation = MagneticVariation - 360; }
            MaxRunwayLength = fileReader.ReadSingle();
            RunwayHeading = fileReader.ReadSingle();
            uint fuelFlags = fileReader.ReadUInt32();

            // The top two bits are separate yes/no flags that lie outside the 2-bit grade fields,
            // which stop at bit 25.
            HasJetFuel = ((fuelFlags & 0x80000000) == 0x80000000);
            HasAvGas = ((fuelFlags & 0x40000000) == 0x40000000);

            parseFuelFlags(fuelFlags, FuelAvailability);

            fileReader.BaseStream.Position = endPos;
        }

        /// <summary>
        /// Each fuel grade uses a 2-bit field; an entry is added with its availability unless that
        /// is No (0).
        /// </summary>
        private static void parseFuelFlags(uint fuelFlags, Dictionary<string, FuelAvailabilityEnum> fuelAvailability)
        {
            // AvGas
            if ((fuelFlags & 0x03) != 0)
            {
                // Example: 0x0000C030 gives field (0x30 >> 4) = 3, so "Octane 100" is Yes, and
                // field (0xC000 >> 14) = 3, so "JetA" is Yes; every other grade reads 0 and gets
                // no entry.
                fuelAvailability.Add("Octane 73", (FuelAvailabilityEnum)(fuelFlags & 0x03));
            }
            if ((fuelFlags & 0x0C) != 0)
            {
                fuelAvailability.Add("Octane 87", (FuelAvailabilityEnum)((fuelFlags & 0x0C) >> 2));
            }
            if ((fuelFlags & 0x30) != 0)
            {
                fuelAvailability.Add("Octane 100", (FuelAvailabilityEnum)((fuelFlags & 0x30) >> 4));
            }
            if ((fuelFlags & 0xC0) != 0)
            {
                fuelAvailability.Add("Octane 130", (FuelAvailabilityEnum)((fuelFlags & 0xC0) >> 6));
            }
            if ((fuelFlags & 0x300) != 0)
            {
                fuelAvailability.Add("Octane 145", (FuelAvailabilityEnum)((fuelFlags & 0x300) >> 8));
            }
            if ((fuelFlags & 0xC00) != 0)
            {
                fuelAvailability.Add("MOGAS", (FuelAvailabilityEnum)((fuelFlags & 0xC00) >> 10));
            }

            // Jet
            if ((fuelFlags & 0x3000) != 0)
            {
                // Each shift brings the field down to the range 0-3 before the cast, so 0x2000 >>
                // 12 = 2 gives PriorRequest for "Jet".
                fuelAvailability.Add("Jet", (FuelAvailabilityEnum)((fuelFlags & 0x3000) >> 12));
            }
            if ((fuelFlags & 0xC000) != 0)
            {
                fuelAvailability.Add("JetA", (FuelAvailabilityEnum)((fuelFlags & 0xC000) >> 14));
            }
            if ((fuelFlags & 0x30000) != 0)
            {
                fuelAvailability.Add("JetA1", (FuelAvailabilityEnum)((fuelFlags & 0x30000) >> 16));
            }
            if ((fuelFlags & 0xC0000) != 0)
            {
                fuelAvailability.Add("JetAP", (FuelAvailabilityEnum)((fuelFlags & 0xC0000) >> 18));
            }
            if ((fuelFlags & 0x300000) != 0)
            {
                fuelAvailability.Add("JetB", (FuelAvailabilityEnum)((fuelFlags & 0x300000) >> 20));
            }
            if ((fuelFlags & 0xC00000) != 0)
            {
                fuelAvailability.Add("Jet4", (FuelAvailabilityEnum)((fuelFlags & 0xC00000) >> 22));
            }
            if ((fuelFlags & 0x3000000) != 0)
            {
                fuelAvailability.Add("Jet5", (FuelAvailabilityEnum)((fuelFlags & 0x3000000) >> 24));
            }
        }

        /// <summary>
        /// Returns one name per set bit in ascending bit order, using the same names as
        /// AirportAvailabilityEnum; for example 0x0101 gives "Tower" and "ILS_Approach", and 0
        /// gives an empty list.
        /// </summary>
        private static List<string> parseAvailabilityFlags(ushort flags)
        {
            List<string> availability = new List<string>();

            if ((flags & 0x0001) == 0x0001)
            { availability.Add("Tower"); }

            if ((flags & 0x0002) == 0x0002)
            { availability.Add("Asphalt_Concrete"); }

            if ((flags & 0x0004) == 0x0004)
            { availability.Add("WaterOnly"); }

            if ((flags & 0x0020) == 0x0020)
            { availability.Add("GPS_Approach"); }

            if ((flags & 0x0040) == 0x0040)
            { availability.Add("VOR_Approach"); }

            if ((flags & 0x0080) == 0x0080)
            { availability.Add("NDB_Approach"); }

            if ((flags & 0x0100) == 0x0100)
            { availability.Add("ILS_Approach"); }

            if ((flags & 0x0200) == 0x0200)
            { availability.Add("LOC_Approach"); }

            if ((flags & 0x0400) == 0x0400)
            { availability.Add("SDF_Approach"); }

            if ((flags & 0x0800) == 0x0800)
            { availability.Add("LDA_Approach"); }

            if ((flags & 0x1000) == 0x1000)
            { availability.Add("VORDME_Approach"); }

            if ((flags & 0x2000) == 0x2000)
            { availability.Add("NDBDME_Approach"); }

            if ((flags & 0x4000) == 0x4000)
            { availability.Add("RNAV_Approach"); }

            if ((flags & 0x8000) == 0x8000)
            { availability.Add("LOCBC_Approach"); }

            return availability;
        }

        #endregion
    }
}
