using AcarsLib.SimObjects.BglReader.Utils;

namespace AcarsLib.SimObjects.BglReader.Records;

public class LibraryObjectRecord : Record
{
    [Flags]
    public enum LibraryObjectFlags
    {
        isAboveAGL = 0x0001, //Should be set at instantiation to let the platform know if the SetOnGround code needs to be executed.
        NoAutogenSuppression = 0x0002, //Should be set to prevent the autogen system from overriding this object
        NoCrash = 0x0004, //This flag prevents the object from crashing the player's aircraft
        NoFog = 0x0008,
        NoZWrite = 0x0010, //Disables depth writes during rendering. 
        NoZTest = 0x0020 //Disables depth compares during rendering. 
    }

    public enum ImageComplexityEnum
    {
        VerySparse = 0,
        Sparse,
        Normal,
        Dense,
        VeryDense
    }

    public LibraryObjectRecord(ISubSection parent, ushort id)
        : base(parent)
    {
        Id = id;
        Name = "Library Object";
    }

    public ushort Id { get; set; }
    public int Size { get; set; }
    public double Longitude { get; private set; }
    public double Latitude { get; private set; }
    public double Altitude { get; private set; }
    public LibraryObjectFlags Flags { get; private set; }
    public double Pitch { get; private set; }
    public double Bank { get; private set; }
    public double Heading { get; private set; }
    public ImageComplexityEnum ImageComplexity { get; private set; }

    public string Unknown { get; private set; }

    public Guid InstanceId { get; private set; }
    public Guid NameGuid { get; private set; }

    public double Scale { get; private set; }

    //Optional attached object - present if a 0x1002 record follows this record
    public AttachedObject AttachedObj { get; private set; }

    public override void Read(BinaryReader fileReader)
    {
        RecordFileOffset = fileReader.BaseStream.Position - 2; //subtract since the id has already been read

        Size = fileReader.ReadInt16();

        // Size counts from the id field, so this is the absolute stream position just past the
        // whole record.
        var recordEnd = RecordFileOffset + Size;

        Longitude = Utility.LongitudeFromDword(fileReader.ReadUInt32());
        Latitude = Utility.LatitudeFromDword(fileReader.ReadUInt32());
        // Altitude is stored in thousandths, so 152400 becomes 152.4.
        Altitude = fileReader.ReadInt32() / 1000.0;
        Flags = (LibraryObjectFlags)fileReader.ReadInt16();
        // These three angles are fractions of a full turn: 16384 gives 90 degrees, and 65535 stays
        // just under 360.
        Pitch = fileReader.ReadUInt16() * 360.0 / 65536.0;
        Bank = fileReader.ReadUInt16() * 360.0 / 65536.0;
        Heading = fileReader.ReadUInt16() * 360.0 / 65536.0;
        // 0 = very sparse, 1 = sparse, 2 = normal(not set), 3 = dense, 4 = very dense, 
        ImageComplexity = (ImageComplexityEnum)fileReader.ReadUInt16();

        // Unknown bytes
        var unknown = fileReader.ReadBytes(2);
        Unknown = $"{unknown[0]:X2} {unknown[1]:X2}";

        InstanceId = new Guid(fileReader.ReadBytes(16));

        // Only id 11 carries the extra 16-byte guid; for other ids NameGuid stays empty and Scale
        // follows InstanceId directly.
        if (Id == 11) //Is a LIBRARY_OBJECT_EX1 - read the NameGuid
        {
            var nameGuidBytes = fileReader.ReadBytes(16);
            NameGuid = new Guid(nameGuidBytes);

            if (FsxNativeObjects.ObjectsDict.ContainsKey(NameGuid))
                Name = $"{Name} - {FsxNativeObjects.ObjectsDict[NameGuid]}";
        }

        Scale = fileReader.ReadSingle();

        //If there is a record remaining in the subsection, check if it is an attached object record, then place the cursor back to record end
        fileReader.BaseStream.Position = recordEnd;
        // Peeks the next record's id; the seek back below restores recordEnd, so the attached
        // object or the next record starts reading there.
        if (fileReader.BaseStream.Position < fileReader.BaseStream.Length - 2 && fileReader.ReadUInt16() == 0x1002)
            AttachedObj = new AttachedObject();
        fileReader.BaseStream.Position = recordEnd;

        // Without a following 0x1002 record, this node is marked as unable to hold children.
        if (AttachedObj != null)
            AttachedObj.Read(fileReader);
        else
            CannotHaveChildren = true;
    }
}
