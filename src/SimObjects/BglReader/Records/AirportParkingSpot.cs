/*
 * Reads one parking spot record, along with the enums that several records use for parking names,
 * types, suffixes and pushback. Read consumes a fixed block of packed bytes, floats and
 * coordinates. It then reads a variable list of four-byte airline codes whose count comes from the
 * fixed block. Two fields share bytes with others and are split with masks. The display label is
 * rebuilt at the end from the decoded type, name, number and suffix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using AcarsLib.Enums.Extensions;
using AcarsLib.SimObjects.BglReader.Utils;

namespace AcarsLib.SimObjects.BglReader.Records;

public class AirportParkingSpot : BglNode
{
    #region Properties

    public float Radius { get; set; }

    public float Heading { get; set; }

    public double Longitude { get; private set; }

    public double Latitude { get; private set; }

    public float NumberBiasX { get; set; }

    public float NumberBiasZ { get; set; }

    public float NumberHeading { get; set; }

    public int Number { get; set; }

    public TaxiParkingTypeEnum ParkingType { get; set; }

    public TaxiParkingNameEnum ParkingName { get; set; }

    public bool NumberMarking { get; set; }

    public TaxiParkingSuffixEnum Suffix { get; set; }

    public int NbAirlineCodes { get; set; }

    public List<string> AirlineCodes { get; set; }

    public float[] TeeOffset { get; set; }

    public TaxiParkingPushbackEnum Pushback { get; set; }

    public bool Has3DMesh { get; private set; }

    #endregion

    #region Classes

    /// <summary>
    /// Values come from the low six bits of the first record byte, so 0–63 can appear. The
    /// Description text is what AirportJetway shows as its label.
    /// </summary>
    public enum TaxiParkingNameEnum
    {
        [Description("")] NONE,
        [Description("Parking")] PARKING,
        [Description("North Parking")] N_PARKING,
        [Description("Northeast Parking")] NE_PARKING,
        [Description("East Parking")] E_PARKING,
        [Description("Southeast Parking")] SE_PARKING,
        [Description("South Parking")] S_PARKING,
        [Description("Southwest Parking")] SW_PARKING,
        [Description("West Parking")] W_PARKING,
        [Description("Northwest Parking")] NW_PARKING,
        [Description("Gate")] GATE,
        [Description("Dock")] DOCK,
        [Description("Gate A")] GATE_A,
        [Description("Gate B")] GATE_B,
        [Description("Gate C")] GATE_C,
        [Description("Gate D")] GATE_D,
        [Description("Gate E")] GATE_E,
        [Description("Gate F")] GATE_F,
        [Description("Gate G")] GATE_G,
        [Description("Gate H")] GATE_H,
        [Description("Gate I")] GATE_I,
        [Description("Gate J")] GATE_J,
        [Description("Gate K")] GATE_K,
        [Description("Gate L")] GATE_L,
        [Description("Gate M")] GATE_M,
        [Description("Gate N")] GATE_N,
        [Description("Gate O")] GATE_O,
        [Description("Gate P")] GATE_P,
        [Description("Gate Q")] GATE_Q,
        [Description("Gate R")] GATE_R,
        [Description("Gate S")] GATE_S,
        [Description("Gate T")] GATE_T,
        [Description("Gate U")] GATE_U,
        [Description("Gate V")] GATE_V,
        [Description("Gate W")] GATE_W,
        [Description("Gate X")] GATE_X,
        [Description("Gate Y")] GATE_Y,
        [Description("Gate Z")] GATE_Z
    };

    public enum TaxiParkingTypeEnum
    {
        NONE,
        RAMP_GA,
        RAMP_GA_SMALL,
        RAMP_GA_MEDIUM,
        RAMP_GA_LARGE,
        RAMP_CARGO,
        RAMP_MIL_CARGO,
        RAMP_MIL_COMBAT,
        GATE_SMALL,
        GATE_MEDIUM,
        GATE_HEAVY,
        DOCK_GA,
        FUEL,
        VEHICLE,
        RAMP_GA_EXTRA,
        GATE_EXTRA
    };

    /// <summary>
    /// Named values run from 12 (GATE_A) to 37 (GATE_Z). A raw byte of 1–11 or above 37 is still
    /// cast and keeps its number with no name.
    /// </summary>
    public enum TaxiParkingSuffixEnum
    {
        [Description("")] NONE,
        [Description("Gate A")] GATE_A = 12,
        [Description("Gate B")] GATE_B,
        [Description("Gate C")] GATE_C,
        [Description("Gate D")] GATE_D,
        [Description("Gate E")] GATE_E,
        [Description("Gate F")] GATE_F,
        [Description("Gate G")] GATE_G,
        [Description("Gate H")] GATE_H,
        [Description("Gate I")] GATE_I,
        [Description("Gate J")] GATE_J,
        [Description("Gate K")] GATE_K,
        [Description("Gate L")] GATE_L,
        [Description("Gate M")] GATE_M,
        [Description("Gate N")] GATE_N,
        [Description("Gate O")] GATE_O,
        [Description("Gate P")] GATE_P,
        [Description("Gate Q")] GATE_Q,
        [Description("Gate R")] GATE_R,
        [Description("Gate S")] GATE_S,
        [Description("Gate T")] GATE_T,
        [Description("Gate U")] GATE_U,
        [Description("Gate V")] GATE_V,
        [Description("Gate W")] GATE_W,
        [Description("Gate X")] GATE_X,
        [Description("Gate Y")] GATE_Y,
        [Description("Gate Z")] GATE_Z
    }

    /// <summary>
    /// The values sit in the top two bits of the first byte (mask 192) and are stored unshifted: 64
    /// left, 128 right, 192 both.
    /// </summary>
    [Flags]
    public enum TaxiParkingPushbackEnum
    {
        NONE,
        LEFT = 64,
        RIGHT = 128,
        BOTH = LEFT | RIGHT
    }

    #endregion

    #region Constructor/Destructor

    public AirportParkingSpot(BglFile bglFile, BglNode parentNode) : base(bglFile)
    {
        ParentNode = parentNode;
        DisplayLabel = "TaxiWayParking";

        // Both collections are created here so Read can fill them directly; Read appends codes, so
        // a second Read would add to the list.
        AirlineCodes = new List<string>();
        TeeOffset = new float[4];
    }

    #endregion

    #region Methods

    #region Overriden from BglNode

    public override void Read()
    {
        var reader = _bglFile.FileReader;
        FilePosition = reader.BaseStream.Position;

        var pushbackAndName = reader.ReadByte();
        // Example: byte 0x8C (140) gives pushback 140 & 192 = 128 (RIGHT) and name 140 & 63 = 12
        // (GATE_A).
        Pushback = (TaxiParkingPushbackEnum) (pushbackAndName & 192);
        ParkingName = (TaxiParkingNameEnum) (pushbackAndName & 63);

        var typeAndNumber = reader.ReadByte();
        // The low nibble is the type and the high nibble gives the lowest four bits of the number.
        ParkingType = (TaxiParkingTypeEnum) (typeAndNumber & 15);
        Number = (typeAndNumber & 240) >> 4;
        // The next byte supplies the higher bits. Example: typeAndNumber 0x53 and next byte 0x02 give
        // type 3 and number 5 + 2*16 = 37.
        Number += reader.ReadByte() * 16;
        
        // This count decides how many four-byte airline codes are read after the fixed fields.
        NbAirlineCodes = reader.ReadByte();
        Radius = reader.ReadSingle();
        Heading = reader.ReadSingle();
        TeeOffset[0] = reader.ReadSingle();
        TeeOffset[1] = reader.ReadSingle();
        TeeOffset[2] = reader.ReadSingle();
        TeeOffset[3] = reader.ReadSingle();
        // The two packed 32-bit values are converted to degrees by Utility.
        Longitude = Utility.LongitudeFromDword(reader.ReadUInt32());
        Latitude = Utility.LatitudeFromDword(reader.ReadUInt32());
        // Only the low four bits of this byte are tested; any of them set turns marking on.
        NumberMarking = (reader.ReadByte() & 15) > 0;
        Suffix = (TaxiParkingSuffixEnum) reader.ReadByte();
        Has3DMesh = reader.ReadByte() > 0;
        // Five bytes are skipped to reach the number bias floats.
        reader.ReadBytes(5);
        NumberBiasX = reader.ReadSingle();
        NumberBiasZ = reader.ReadSingle();
        NumberHeading = reader.ReadSingle();

        // Each code is four UTF-8 bytes with NULs stripped, so "AB" padded with two NULs becomes
        // "AB". A count of zero reads nothing.
        if (NbAirlineCodes > 0)
        {
            for (var i = 0; i < NbAirlineCodes; i++)
            {
                var airlineCode = Encoding.UTF8.GetString(reader.ReadBytes(4)).Replace("\0", "");
                AirlineCodes.Add(airlineCode);
            }
        }

        // The fixed part is 56 bytes, so NodeSize is 56 + 4 × NbAirlineCodes. Example: two codes
        // give 64.
        NodeSize = reader.BaseStream.Position - FilePosition;
        // Example label: "TaxiWayParking GATE_MEDIUM (GATE_A_37_NONE)".
        DisplayLabel = string.Format(
            "TaxiWayParking {0} ({1}_{2}_{3})", ParkingType, ParkingName, Number, Suffix);
    }

    #endregion

    #endregion
}
