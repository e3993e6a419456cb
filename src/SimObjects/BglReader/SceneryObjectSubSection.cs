using System.Collections.Generic;
using AcarsLib.SimObjects.BglReader.Records;

namespace AcarsLib.SimObjects.BglReader
{
    /// <summary>
    /// A subsection of the scenery-object section. Read walks its records from FilePosition (the
    /// data offset) to FilePosition + NodeSize: library objects are read, any other record is
    /// skipped by its WORD size.
    /// </summary>
    public class SceneryObjectSubSection : BglNode, ISubSection
    {
        public SceneryObjectSubSection(BglFile bglFile) : base(bglFile)
        {
            DisplayLabel = "Scenery Objects";
            Records = new List<Record>();
        }

        public List<Record> Records { get; }

        public override void Read()
        {
            var reader = _bglFile.FileReader;
            reader.BaseStream.Position = FilePosition;

            while (reader.BaseStream.Position < FilePosition + NodeSize)
            {
                var id = reader.ReadUInt16();
                if (id != 0x000B)
                {
                    var size = reader.ReadUInt16();
                    reader.BaseStream.Position += size - 4;
                    continue;
                }

                var record = new LibraryObjectRecord(this, id);
                record.Read(reader);
                Records.Add(record);
            }
        }
    }
}
