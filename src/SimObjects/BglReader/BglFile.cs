using System;
using System.Collections.Generic;
using System.IO;
using AcarsLib.SimObjects.BglReader.Records;
using AcarsLib.SimObjects.BglReader.Types;
using AcarsLib.SimObjects.BglReader.Utils;

namespace AcarsLib.SimObjects.BglReader
{
    /// <summary>
    /// An open .bgl scenery file, whose records read themselves from FileReader. Read walks the
    /// section table and keeps the nodes read, in file order.
    /// </summary>
    public class BglFile : IDisposable
    {
        public BglFile(string path)
        {
            FileReader = new BinaryReader(File.OpenRead(path));
            Nodes = new List<BglNode>();
        }

        public BinaryReader FileReader { get; }

        public List<BglNode> Nodes { get; }

        public void Read()
        {
            var stream = FileReader.BaseStream;
            stream.Position = 0x14;
            var nbSections = FileReader.ReadUInt32();

            for (var i = 0; i < nbSections; i++)
            {
                stream.Position = 0x38 + i * 20;
                var type = (SectionType) FileReader.ReadUInt32();
                // Subsection entries are 16 bytes, or 20 when bit 16 of the size flag is set.
                var entrySize = ((FileReader.ReadUInt32() & 0x10000) | 0x40000) >> 14;
                var nbSubSections = FileReader.ReadUInt32();
                var firstEntry = FileReader.ReadUInt32();

                for (var j = 0; j < nbSubSections; j++)
                {
                    // The data offset and data size are the last two DWORDs of either entry size.
                    stream.Position = firstEntry + (j + 1) * entrySize - 8;
                    var dataOffset = FileReader.ReadUInt32();
                    var dataEnd = dataOffset + FileReader.ReadUInt32();
                    stream.Position = dataOffset;

                    switch (type)
                    {
                        case SectionType.Airport:
                            readRecords(dataEnd, 0x0056, () => new AirportRecord(this));
                            break;
                        case SectionType.AirportSummary:
                            readRecords(dataEnd, 0x0032, () => new AirportSummary(this));
                            break;
                        case SectionType.SceneryObject:
                            readNode(new SceneryObjectSubSection(this) { FilePosition = dataOffset, NodeSize = dataEnd - dataOffset });
                            break;
                        case SectionType.TerrainVector:
                            readNode(new VectorAttributes(this));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads each record of recordId up to dataEnd; any other record is skipped by its DWORD
        /// size.
        /// </summary>
        private void readRecords(long dataEnd, ushort recordId, Func<BglNode> createNode)
        {
            var stream = FileReader.BaseStream;
            while (stream.Position < dataEnd)
            {
                var id = FileReader.ReadUInt16();
                var size = FileReader.ReadUInt32();
                stream.Position -= 6;

                if (id != recordId)
                {
                    stream.Position += size;
                    continue;
                }

                readNode(createNode());
            }
        }

        private void readNode(BglNode node)
        {
            node.Read();
            Nodes.Add(node);
        }

        public void Dispose()
        {
            FileReader.Dispose();
        }
    }
}
