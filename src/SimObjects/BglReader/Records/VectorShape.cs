/*
 * Reads a vector shape record: polyline count, draw method and a count of signature offsets. Each
 * offset points into the parent VectorAttributes buffer, where a 16-byte GUID is read. Known GUIDs
 * set VectorType, copy attribute fields and set DisplayLabel. The shape's polylines are then read
 * one after another from the same reader as VectorPolyLine children, each given this shape's Qmid.
 * Their boxes are unioned into Box. ParentVectorAttributes and Qmid must both be set before Read.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using AcarsLib.SimObjects.BglReader.Utils;

namespace AcarsLib.SimObjects.BglReader.Records
{
    public class VectorShape : BglNode
    {
        #region Properties

        public int NbPolyLines { get; private set; }

        public enum DisplayMethod
        {
            None = 0,
            PointsOnly = 1,
            Lines = 2,
            Polygon = 3
        }

        public DisplayMethod DrawMethod { get; private set; }
        public int NbSignatureOffsets { get; private set; }

        /// <summary>
        /// Values are distinct powers of two, but Read assigns VectorType a single value from
        /// VectorTypeByGuid rather than combining flags.
        /// </summary>
        [Flags]
        public enum VectorTypeEnum
        {
            None = 0,
            Shorelines = 1,
            Railways = 2,
            AirportBounds = 4,
            Roads = 8,
            Freeways = 16,
            Streams = 32,
            Parks = 64,
            HydroPolygons = 128,
            Exclusions = 256,
            Utilities = 512,
            GPSHydroPolygons = 1024
        }

        /// <summary>
        /// Holds the same pairs as GuidByVectorType in the opposite direction; the two maps must be
        /// edited together.
        /// </summary>
        public static readonly Dictionary<Guid, VectorTypeEnum> VectorTypeByGuid = new Dictionary<Guid, VectorTypeEnum>()
        {
            { new Guid("{0CBC8FAD-DF73-40A1-AD2B-FE62F8004F6F}"), VectorTypeEnum.Shorelines },
            { new Guid("{33239EB4-D2B8-46F5-98AB-47B3D0922E2A}"), VectorTypeEnum.Railways },
            { new Guid("{359C73E8-06BE-4FB2-ABCB-EC942F7761D0}"), VectorTypeEnum.AirportBounds },
            { new Guid("{560FA8E6-723D-407D-B730-AE08039102A5}"), VectorTypeEnum.Roads },
            { new Guid("{54B91ED8-BC02-41B7-8C3B-2B8449FF85EC}"), VectorTypeEnum.Freeways },
            { new Guid("{714BF912-F9DF-467E-80AE-28EB27374DBD}"), VectorTypeEnum.Streams },
            { new Guid("{91CB4A9B-9398-48E6-81DA-70AEA3295914}"), VectorTypeEnum.Parks },
            { new Guid("{956A42AD-EC8A-41BE-B7CB-C68B5FF1727E}"), VectorTypeEnum.HydroPolygons },
            { new Guid("{AC39CDCB-DB78-4628-9A7C-051DA7AC864A}"), VectorTypeEnum.Exclusions },
            { new Guid("{C7ACE4AE-871D-4938-8BDC-BB29C4BBF4E3}"), VectorTypeEnum.Utilities },
            { new Guid("{EA0C44F7-01DE-4D10-97EB-FB5510EB7B72}"), VectorTypeEnum.GPSHydroPolygons }, 
        };

        public static readonly Dictionary<VectorTypeEnum, Guid> GuidByVectorType = new Dictionary<VectorTypeEnum, Guid>()
        {
            { VectorTypeEnum.Shorelines, new Guid("{0CBC8FAD-DF73-40A1-AD2B-FE62F8004F6F}") },
            { VectorTypeEnum.Railways, new Guid("{33239EB4-D2B8-46F5-98AB-47B3D0922E2A}") },
            { VectorTypeEnum.AirportBounds, new Guid("{359C73E8-06BE-4FB2-ABCB-EC942F7761D0}") },
            { VectorTypeEnum.Roads, new Guid("{560FA8E6-723D-407D-B730-AE08039102A5}") },
            { VectorTypeEnum.Freeways, new Guid("{54B91ED8-BC02-41B7-8C3B-2B8449FF85EC}") },
            { VectorTypeEnum.Streams, new Guid("{714BF912-F9DF-467E-80AE-28EB27374DBD}") },
            { VectorTypeEnum.Parks, new Guid("{91CB4A9B-9398-48E6-81DA-70AEA3295914}") },
            { VectorTypeEnum.HydroPolygons, new Guid("{956A42AD-EC8A-41BE-B7CB-C68B5FF1727E}") },
            { VectorTypeEnum.Exclusions, new Guid("{AC39CDCB-DB78-4628-9A7C-051DA7AC864A}") },
            { VectorTypeEnum.GPSHydroPolygons, new Guid("{EA0C44F7-01DE-4D10-97EB-FB5510EB7B72}") },
            { VectorTypeEnum.Utilities, new Guid("{C7ACE4AE-871D-4938-8BDC-BB29C4BBF4E3}") }
        };

        public VectorTypeEnum VectorType { get; set; }

        public NameValueCollection AttributeFields { get; private set; }

        /// <summary>
        /// Records every offset read together with its GUID, whether or not the GUID is known.
        /// </summary>
        public List<Tuple<uint, Guid>> SignatureOffsets { get; private set; }

        /// <summary>
        /// Identifies the attribute whose values are themselves texture GUIDs, handled separately
        /// in Read.
        /// </summary>
        private readonly Guid _textureGuid = new Guid("{1B6A15BB-05FB-4401-A8D1-BB520E84904C}");
        private readonly Guid _freewayGuid = new Guid("{54B91ED8-BC02-41B7-8C3B-2B8449FF85EC}");
        private readonly Guid _slopeGuid = new Guid("{CEB07D86-3605-44BE-B48A-97F8D01B74DE}");

        public VectorAttributes ParentVectorAttributes { get; set; }
        public Qmid Qmid { get; set; }
        public BoundBox Box { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// DisplayLabel stays empty unless a labelled GUID is found, and Box starts inverted so the
        /// first polyline's box replaces it.
        /// </summary>
        public VectorShape(BglFile bglFile, BglNode parentNode) : base(bglFile)
        {
            ParentNode = parentNode;
            DisplayLabel = string.Empty;
            SignatureOffsets = new List<Tuple<uint, Guid>>();
            AttributeFields = new NameValueCollection();
            Box = new BoundBox
            {
                LeftLongitude = 180,
                RightLongitude = -180,
                LowerLatitude = 90,
                UpperLatitude = -90
            };
        }

        #endregion

        #region Methods

        public override void Read()
        {
            var fileReader = _bglFile.FileReader;
            FilePosition = fileReader.BaseStream.Position;
            NbPolyLines = fileReader.ReadInt32();
            DrawMethod = (DisplayMethod)fileReader.ReadUInt32();
            // The count is read as a 16-bit value; zero or a negative value reads no offsets.
            NbSignatureOffsets = fileReader.ReadInt16();

            for (var i = 0; i < NbSignatureOffsets; i++)
            {
                var offset = fileReader.ReadUInt32();
                var bytes = new byte[16];
                // Near the end of the attribute buffer the copy is clamped, so missing GUID bytes
                // stay zero.
                Array.Copy(ParentVectorAttributes.AttributesBuffer, offset, bytes, 0,
                    Math.Min(bytes.Length,
                        ParentVectorAttributes.AttributesBuffer.Length - offset));
                var guid = new Guid(bytes);

                // Only keep track of the useful guid types...
                if (VectorAttributes.ShapeProperties.ContainsKey(guid))
                {
                    // Every attribute tuple stored at this offset is applied, so when several
                    // match, the last one sets VectorType.
                    foreach (var attributeTuple in ParentVectorAttributes.Attributes)
                    {
                        if (attributeTuple.Item1 == offset)
                        {
                            if (VectorTypeByGuid.ContainsKey(attributeTuple.Item3))
                            {
                                VectorType = VectorTypeByGuid[attributeTuple.Item3];
                            }

                            // extract specific attribute... such as a texture number or a road name...
                            if (attributeTuple.Item4 != null)
                            {
                                foreach (string key in attributeTuple.Item4.AllKeys)
                                {
                                    if (attributeTuple.Item3 == _textureGuid)
                                    {
                                        // Texture values are parsed as GUIDs, and Guid.Parse
                                        // throws on text that is not a GUID. They are stored
                                        // upper-case in braces, with a TextureName added only when
                                        // the GUID is known.
                                        var textureGuid = Guid.Parse(attributeTuple.Item4[key]);
                                        if (VectorAttributes.ShapeProperties.ContainsKey(textureGuid))
                                        {
                                            AttributeFields.Add("TextureGuid",
                                                $"{{{textureGuid}}}".ToUpper());
                                            AttributeFields.Add("TextureName", VectorAttributes.ShapeProperties[textureGuid]);
                                        }
                                        else
                                        {
                                            AttributeFields.Add("TextureGuid",
                                                $"{{{textureGuid}}}".ToUpper());
                                        }
                                    }
                                    else
                                    {
                                        // NameValueCollection.Add keeps earlier values under the
                                        // same key rather than replacing them.
                                        AttributeFields.Add(key, attributeTuple.Item4[key]);
                                    }
                                }
                            }
                        }
                    }
                }

                SignatureOffsets.Add(new Tuple<uint, Guid>(offset, guid));

                // Do not add the texture information to the polyline display label because this is
                // a texture used inside this vector polyline, not a type of polyline
                if (VectorAttributes.ShapeProperties.ContainsKey(guid) &&
                    string.Compare(VectorAttributes.ShapeProperties[guid], "Texture",
                        StringComparison.InvariantCultureIgnoreCase) != 0 &&
                    string.Compare(VectorAttributes.ShapeProperties[guid],
                        "Hydro Polygons Slope", StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    // Overwritten on each qualifying GUID, so the last one read becomes the label.
                    DisplayLabel =
                        $" - {VectorAttributes.ShapeProperties[guid]}";
                }
            }

            for (var j = 0; j < NbPolyLines; j++)
            {
                // The polylines follow the header directly in the stream, so each must be read
                // completely before the next. The label is assigned after Read.
                var vectorPolyLine = new VectorPolyLine(_bglFile, this) { Qmid = Qmid };
                vectorPolyLine.Read();
                vectorPolyLine.DisplayLabel = string.Format("PolyLine # {0}", j);
                ChildNodes.Add(vectorPolyLine);

                // A polyline with no points keeps its inverted box, which leaves this union
                // unchanged.
                Box.LeftLongitude = Math.Min(Box.LeftLongitude, vectorPolyLine.Box.LeftLongitude);
                Box.RightLongitude = Math.Max(Box.RightLongitude, vectorPolyLine.Box.RightLongitude);
                Box.LowerLatitude = Math.Min(Box.LowerLatitude, vectorPolyLine.Box.LowerLatitude);
                Box.UpperLatitude = Math.Max(Box.UpperLatitude, vectorPolyLine.Box.UpperLatitude);
            }
        }

        #endregion
    }
}
