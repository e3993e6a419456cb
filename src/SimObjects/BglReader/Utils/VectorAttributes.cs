using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using AcarsLib.SimObjects.BglReader.Records;

namespace AcarsLib.SimObjects.BglReader.Utils
{
    /// <summary>
    /// A terrain vector subsection: a 0x20-byte header, the attribute block whose entries the
    /// shapes point at, then the shapes, read as this node's children.
    /// </summary>
    public class VectorAttributes : BglNode
    {
        /// <summary>
        /// Names of the entry GUIDs (the vector types in words, the texture and slope entries) and
        /// of the texture GUIDs.
        /// </summary>
        public static readonly Dictionary<Guid, string> ShapeProperties = new Dictionary<Guid, string>(
            VectorShape.VectorTypeByGuid.Select(p => new KeyValuePair<Guid, string>(p.Key,
                Regex.Replace(p.Value.ToString(), "(?<=[a-z])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " "))))
        {
            { new Guid("{1B6A15BB-05FB-4401-A8D1-BB520E84904C}"), "Texture" },
            { new Guid("{CEB07D86-3605-44BE-B48A-97F8D01B74DE}"), "Hydro Polygons Slope" },
            { new Guid("{CB2D5672-CCBC-429B-BA43-2EA24E37EF4C}"), "Hydro_Polygons_Default_Perennial" },
            { new Guid("{BF269D30-41F8-421D-903A-25D3DC00C36E}"), "Hydro_Polygons_Default_Non_Perennial" },
            { new Guid("{BCD5C182-9C8B-4C57-97BD-272CF492CBFF}"), "Hydro_Polygons_Generic_Lake_Perennial" },
            { new Guid("{47D48287-3ADE-4FC5-8BEC-B6B36901E612}"), "Airport_Backgrounds_Flatten" },
            { new Guid("{6C0C6528-5CF1-483A-A586-2C905CF2757E}"), "Airport_Backgrounds_ExcludeAutoGen" }
        };

        public VectorAttributes(BglFile bglFile) : base(bglFile)
        {
            Attributes = new List<Tuple<uint, uint, Guid, NameValueCollection>>();
        }

        public byte[] AttributesBuffer { get; private set; }

        /// <summary>
        /// One entry per attribute: offset of its GUID in the block, its data size, the GUID, and
        /// its fields (the GUID value under "Guid"), or null where the data is not one GUID.
        /// </summary>
        public List<Tuple<uint, uint, Guid, NameValueCollection>> Attributes { get; }

        public override void Read()
        {
            var reader = _bglFile.FileReader;
            FilePosition = reader.BaseStream.Position;

            var header = reader.ReadBytes(0x20);
            var qmid = BitConverter.ToUInt32(header, 0x04);
            var nbShapes = BitConverter.ToUInt32(header, 0x0C);
            AttributesBuffer = reader.ReadBytes(BitConverter.ToInt32(header, 0x10));

            // Entries: a 16-byte GUID, a DWORD data size, then the data.
            for (var offset = 0; offset < AttributesBuffer.Length;)
            {
                var guid = new Guid(AttributesBuffer.AsSpan(offset, 16));
                var size = BitConverter.ToUInt32(AttributesBuffer, offset + 16);
                var fields = size == 16
                    ? new NameValueCollection { { "Guid", new Guid(AttributesBuffer.AsSpan(offset + 20, 16)).ToString() } }
                    : null;
                Attributes.Add(Tuple.Create((uint) offset, size, guid, fields));
                offset += 20 + (int) size;
            }

            for (var i = 0; i < nbShapes; i++)
            {
                var shape = new VectorShape(_bglFile, this) { ParentVectorAttributes = this, Qmid = new Qmid(qmid) };
                shape.Read();
                ChildNodes.Add(shape);
            }

            NodeSize = reader.BaseStream.Position - FilePosition;
        }
    }
}
