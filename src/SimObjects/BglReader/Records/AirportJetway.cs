/*
 * Reads a jetway record from a BGL scenery file. It reads a two-byte id and a four-byte size
 * header, then a parking number, a name code and a suffix code that together build the display
 * label. It then skips six bytes and reads nested scenery object records until the computed record
 * end. Each child comes from SceneryObjectRecord.GetRecord, is read and is appended to ChildNodes.
 * After the loop, the stream is moved to the record end so the caller resumes at the next record.
 */
using System;
using AcarsLib.Enums.Extensions;
using AcarsLib.SimObjects.BglReader.Utils;

namespace AcarsLib.SimObjects.BglReader.Records;

public class AirportJetway : BglNode
{
    public enum ImageComplexityEnum
    {
        Very_Sparse,
        Sparse,
        Normal,
        Dense,
        Very_Dense,
        Extremely_Dense
    };
    
    public ushort Id { get; set; }
    
    public int Size { get; set; }

    public int ParkingNumber { get; set; }
    public AirportParkingSpot.TaxiParkingNameEnum ParkingName { get; set; }
    public AirportParkingSpot.TaxiParkingSuffixEnum Suffix { get; set; }
    
    public double Longitude { get; private set; }

    public double Latitude { get; private set; }

    public double Altitude { get; private set; }

    public bool AltitudeIsAgl { get; private set; }

    public float Pitch { get; private set; }

    public float Bank { get; private set; }

    public float Heading { get; private set; }

    public AirportJetway.ImageComplexityEnum ImageComplexity { get; private set; }

    public Guid Guid { get; private set; }

    public Guid InstanceId { get; private set; }

    public float Scale { get; private set; }
    
    public string SimObjectContainerTitle { get; set; }
    
    public string SimObjectContainerPath { get; set; }


    private long _lastNullPosition;

    #region Constructor/Destructor

    public AirportJetway(BglFile bglFile, BglNode parentNode) : base(bglFile)
    {
        ParentNode = parentNode;
        DisplayLabel = "Jetway";
        _lastNullPosition = 0;
    }

    #endregion

    #region Methods

    #region Overriden from BglNode

    public override void Read()
    {
        var reader = _bglFile.FileReader;
        FilePosition = reader.BaseStream.Position;
        Id = reader.ReadUInt16();
        NodeSize = Size = reader.ReadInt32();
        // Size includes the six header bytes already consumed. Example: a record at offset 1000
        // with Size 40 leaves the stream at 1006 after the header, and the end is 1006 + 40 - 6 =
        // 1040.
        var recordEndPosition = reader.BaseStream.Position + Size - 2 - 4;
        
        ParkingNumber = reader.ReadUInt16();
        ParkingName = (AirportParkingSpot.TaxiParkingNameEnum) reader.ReadUInt16();
        Suffix = (AirportParkingSpot.TaxiParkingSuffixEnum) reader.ReadUInt16();

        // A named parking label replaces "Jetway". A suffix alone is appended after it with one
        // space.
        if (ParkingName != AirportParkingSpot.TaxiParkingNameEnum.NONE)
            DisplayLabel = ParkingName.Description() ?? "";
        else if (Suffix != AirportParkingSpot.TaxiParkingSuffixEnum.NONE)
            DisplayLabel += " " + Suffix.Description();
        
        // The number goes last, after a space when a label exists. Example: ParkingName GATE_A
        // with number 12 gives "Gate A 12", and NONE/NONE with number 12 gives "Jetway 12".
        if (ParkingNumber > 0)
        {
            if (!string.IsNullOrEmpty(DisplayLabel))
                DisplayLabel += " ";
            DisplayLabel += $"{ParkingNumber}";
        }
        
        // These six bytes are consumed without being stored, so the child records start at the
        // right offset.
        reader.ReadBytes(6);

        while (reader.BaseStream.Position < recordEndPosition)
        {
            var node = SceneryObjectRecord.GetRecord(_bglFile, this);
            if (node == null)
            {
                // A null result means no child record could be built here; the position is kept
                // and the loop stops.
                _lastNullPosition = reader.BaseStream.Position;
                break;
            }
            
            node.Read();
            ChildNodes.Add(node);
        }
        
        // The stream is reset even after an early break or a child that read past the end, which
        // keeps the caller aligned.
        reader.BaseStream.Position = recordEndPosition;
    }


    #endregion

    #endregion
}
