/*
 * Parses an airport record from a BGL file. It reads a fixed header of subrecord counts, airport
 * and tower positions, magnetic variation, ICAO and region idents, fuel bytes and flags. It then
 * walks the subrecords until the end given by the size field. Each subrecord id is peeked and the
 * stream rewound, and a type-specific node reads the whole subrecord; known types become children
 * and unknown ones are skipped by size. Any exception during the walk is logged through NLog, and
 * the stream is always moved to the record end. getFuelData turns the four fuel bytes into
 * readable Fuel entries and sets HasJetFuel and HasAvGas.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AcarsLib.SimObjects.BglReader.Utils;
using NLog;

namespace AcarsLib.SimObjects.BglReader.Records;

public class AirportRecord : BglNode
{
    #region Members

    private static readonly Logger Log = LogManager.GetCurrentClassLogger();

    #endregion

    #region Properties

    public ushort Id { get; set; }

    public int Size { get; set; }

    public int NbRunways { get; set; }

    public int NbComs { get; set; }

    public int NbStarts { get; set; }

    public int NbApproaches { get; set; }

    public int NbAprons { get; set; }

    public int NbHelipads { get; set; }

    public double Longitude { get; private set; }

    public double Latitude { get; private set; }

    public double Altitude { get; private set; }

    public double TowerLongitude { get; private set; }

    public double TowerLatitude { get; private set; }

    public double TowerAltitude { get; private set; }

    public string Icao { get; private set; }

    public string RegionIdent { get; private set; }

    public float TrafficScalar { get; private set; }

    public float MagneticVariation { get; private set; }

    public bool HasJetFuel { get; private set; }

    public bool HasAvGas { get; private set; }

    public string AirportName { get; set; }

    public bool Closed { get; set; }

    public bool StarAirport { get; set; }

    public bool IsOnTIN { get; set; }

    public bool OnlyAddIfReplace { get; set; }

    public List<string> Fuel { get; set; }

    public AirportJetway Jetways { get; set; }

    public AirportTaxiWayParkings Gates { get; set; }

    #endregion

    #region Constructor/Destructor

    public AirportRecord(BglFile bglFile) : base(bglFile)
    {
        Fuel = new List<string>();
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

        // Size includes the six header bytes, so a record at 2000 with Size 300 ends at 2006 + 300
        // - 6 = 2300.
        var recordEndPosition = reader.BaseStream.Position + Size - 6;

        NbRunways = reader.ReadByte();
        NbComs = reader.ReadByte();
        NbStarts = reader.ReadByte();
        NbApproaches = reader.ReadByte();
        NbAprons = reader.ReadByte();
        NbHelipads = reader.ReadByte();

        Longitude = Utility.LongitudeFromDword(reader.ReadUInt32());
        Latitude = Utility.LatitudeFromDword(reader.ReadUInt32());
        // Altitude is stored in thousandths; a raw 123456 becomes 123.456.
        Altitude = reader.ReadInt32() / 1000d;

        TowerLongitude = Utility.LongitudeFromDword(reader.ReadUInt32());
        TowerLatitude = Utility.LatitudeFromDword(reader.ReadUInt32());
        TowerAltitude = reader.ReadInt32() / 1000d;

        MagneticVariation = reader.ReadSingle();
        // Values above 180 are mapped to negative: 350 becomes -10.
        if (MagneticVariation > 180)
            MagneticVariation -= 360;

        Icao = Utility.DwordToICAO(reader.ReadUInt32(), true);
        DisplayLabel = Icao;

        RegionIdent = Utility.DwordToICAO(reader.ReadUInt32(), true);

        // Fuel is created in the constructor, so getFuelData can append entries here.
        getFuelData(reader.ReadBytes(4));

        reader.ReadByte();

        // A raw 0–255 value is scaled to 0–1; 128 gives about 0.502.
        TrafficScalar = reader.ReadByte() / 255.0f;

        var airportFlags = reader.ReadByte();
        // Bit 2 means closed, bit 0 means star airport and bit 1 means on TIN.
        Closed = (airportFlags & 4) == 4;
        StarAirport = (airportFlags & 1) == 1;
        IsOnTIN = (airportFlags & 2) == 2;

        //Bytes 0x11 through 0x12 is different according to readme. Use airportFlags for closure
        reader.ReadBytes(2);

        OnlyAddIfReplace = (reader.ReadByte() & 1) == 1;

        reader.ReadBytes(10);
        // NodeSize covers only the 68-byte fixed header, not the subrecords that follow.
        NodeSize = reader.BaseStream.Position - FilePosition;
        // These counters are local and are not stored on the record.
        var nbRunwayStart = 0;
        var nbTaxiParkings = 0;
        var nbJetwayParkings = 0;
        try
        {
            while (reader.BaseStream.Position < recordEndPosition)
            {
                var recId = reader.ReadUInt16();
                // The id is only peeked; rewinding lets each node's Read consume its own header.
                reader.BaseStream.Position -= 2;

                BglNode node;
                switch (recId)
                {
                    case 0x11:
                        node = new AirportRwyStart(_bglFile, this) {SectionId = recId};
                        node.Read();
                        nbRunwayStart++;
                        break;
                    case 0x19:
                        node = new AirportName(_bglFile, this) {SectionId = recId};
                        node.Read();
                        // If several name subrecords exist, the last one read sets AirportName.
                        AirportName = ((AirportName) node).Name;
                        break;
                    case 0x33:
                        node = new AirportDelete(_bglFile, this) {SectionId = recId};
                        node.Read();
                        break;
                    case 0x66:
                        node = new AirportTower(_bglFile, this) {SectionId = recId};
                        node.Read();
                        break;
                    case 0xCE:
                        node = new AirportRunway(_bglFile, this) {SectionId = recId};
                        node.Read();
                        break;
                    case 0xde:
                        node = new AirportJetway(_bglFile, this) {SectionId = recId};
                        node.Read();
                        nbJetwayParkings++;
                        break;
                    case 0xE7:
                        node = new AirportTaxiWayParkings(_bglFile, this) {SectionId = recId};
                        node.Read();
                        nbTaxiParkings++;
                        break;
                    // Unknown ids are skipped using their own size field and never added as
                    // children. A size below 6 cannot be skipped and ends the subrecords.
                    default:
                        node = new BglNode(_bglFile)
                        {
                            ParentNode = this,
                            FilePosition = reader.BaseStream.Position,
                            SectionId = recId
                        };
                        var subNodeId = reader.ReadUInt16();
                        node.DisplayLabel = $"Airport_SubNode_{subNodeId:X2}";
                        node.NodeSize = reader.ReadInt32();
                        if (node.NodeSize < 6)
                            throw new InvalidDataException(node.DisplayLabel);
                        // Six header bytes are already read, so Size 20 skips 14 more.
                        reader.BaseStream.Position += node.NodeSize - 6;
                        node = null;
                        break;
                }

                if (node != null)
                    ChildNodes.Add(node);
            }
        }
        catch (Exception e)
        {
            // Children read before the failure stay in ChildNodes, and no later subrecord of this
            // airport is read.
            Log.Warn(e, "Airport {0}: a subrecord could not be read", Icao);
        }
        finally
        {
            // A failed child read is logged, and reading resumes at the record end so the rest
            // of the file stays aligned.
            reader.BaseStream.Position = recordEndPosition;
        }
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Finds a direct child whose label matches groupLabel ignoring case, or creates one with
    /// FilePosition -1 because it has no file data. It then moves every direct child of exactly
    /// childType under that group.
    /// </summary>
    private void moveToSubGroup(string groupLabel, Type childType)
    {
        var node = ChildNodes.Where(n => string.Compare(n.DisplayLabel, groupLabel, true) == 0).FirstOrDefault();

        if (node == null)
        {
            node = new BglNode(_bglFile);
            node.ParentNode = this;
            node.DisplayLabel = groupLabel;
            node.FilePosition = -1;

            this.ChildNodes.Add(node);
        }

        // ToList takes a snapshot, because removing from ChildNodes while enumerating the live
        // query would throw.
        var nodes = this.ChildNodes.Where(n => n.GetType() == childType).ToList();
        nodes.ForEach(n =>
        {
            n.ParentNode = node;
            node.ChildNodes.Add(n);  //Move to subGroup child.
            ChildNodes.Remove(n); //Remove node in the airport child.
        });
    }

    /// <summary>
    /// Maps a two-bit code found either in the low position (1, 2, 3) or shifted left by two (4, 8,
    /// 12); any other value returns an empty string. Example: 8 gives "Prior Request".
    /// </summary>
    private string getFuelAvailability(byte flag)
    {
        switch (flag)
        {
            case 0:
                return "No";
            case 1:
            case 4:
                return "Unknown";
            case 2:
            case 8:
                return "Prior Request";
            case 3:
            case 12:
                return "Yes";
            default:
                return string.Empty;
        }
    }

    private void getFuelData(byte[] flags)
    {
        // This exact byte pattern is treated as unknown fuel: both flags are false and one entry
        // is added.
        if (flags[0] == 0x30 && flags[1] == 0xc0 && flags[2] == 0x00 && flags[3] == 0xc0)
        {
            HasJetFuel = false;
            HasAvGas = false;
            Fuel.Add("Unkwown : Yes"); //No Avgas / Unkwown
            return;
        }

        // Bit 7 of the last byte enables the jet fuel section.
        if ((flags[3] & 128) == 128) //Has Jet
        {
            // With bit 7 set, flags[3] <= 128 means exactly 128, so no jet bits exist in bytes
            // 1–3.
            if (flags[1] == 0 && flags[2] == 0 && flags[3] <= 128)
            {
                Fuel.Add("No Jet Fuel");
                HasJetFuel = false;
            }
            else
            {
                HasJetFuel = true;
                if ((flags[3] & 0xF) > 0)
                    Fuel.Add("JET5 : " + getFuelAvailability((byte) (flags[3] & 0xF)));

                // The top two bits are shifted right by four to land on 4, 8 or 12. Example:
                // flags[2] 0x80 gives 0x08, "Prior Request".
                if ((flags[2] & 0xC0) >= 0x40)
                    Fuel.Add("JET4 : " + getFuelAvailability((byte) ((flags[2] & 0xC0) >> 4)));

                // Bits 4–5 shifted by four give 1–3, the low-position codes.
                if ((flags[2] & 0x30) > 0)
                    Fuel.Add("JETB : " + getFuelAvailability((byte) ((flags[2] & 0x30) >> 4)));

                if ((flags[2] & 0xC) >= 4)
                    Fuel.Add("JETAP : " + getFuelAvailability((byte) (flags[2] & 0xC)));

                if ((flags[2] & 0x3) > 0)
                    Fuel.Add("JETA1 : " + getFuelAvailability((byte) (flags[2] & 0x3)));

                if ((flags[1] & 0xC0) >= 0x40)
                    Fuel.Add("JETA : " + getFuelAvailability((byte) ((flags[1] & 0xC0) >> 4)));

                if ((flags[1] & 0x30) > 0)
                    Fuel.Add("JET : " + getFuelAvailability((byte) ((flags[1] & 0x30) >> 4)));
            }
        }

        // Bit 6 of the last byte enables the avgas section; without it, HasAvGas keeps its
        // previous value.
        if ((flags[3] & 0x40) != 0x40)
            return;

        if (flags[0] == 0 && flags[1] == 0)
        {
            Fuel.Add("No Avgas");
            HasAvGas = false;
            return;
        }

        HasAvGas = true;

        if ((flags[1] & 12) >= 4)
            Fuel.Add("MOGAS : " + getFuelAvailability((byte) (flags[1] & 12)));

        if ((flags[1] & 3) > 0)
            Fuel.Add("Octane 145 : " + getFuelAvailability((byte) (flags[1] & 3)));

        if ((flags[0] & 192) >= 64)
            Fuel.Add("Octane 130 : " + getFuelAvailability((byte) ((flags[0] & 192) >> 4)));

        if ((flags[0] & 48) > 0)
            Fuel.Add("Octane 100 : " + getFuelAvailability((byte) ((flags[0] & 48) >> 4)));

        if ((flags[0] & 12) >= 4)
            Fuel.Add("Octane 87 : " + getFuelAvailability((byte) (flags[0] & 12)));

        // The last two bits of flags[0] give Octane 73, which is added only when nonzero.
        if ((flags[0] & 3) <= 0)
            return;
        Fuel.Add("Octane 73 : " + getFuelAvailability((byte) (flags[0] & 3)));
    }

    #endregion

    #endregion
}
