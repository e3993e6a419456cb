/*
 * Reads a taxiway-parkings list record: a 6-byte header, a 16-bit count, and then that many
 * parking spots, each read by AirportParkingSpot and added as a child node in file order.
 */
using AcarsLib.SimObjects.BglReader.Utils;
using System.IO;

namespace AcarsLib.SimObjects.BglReader.Records
{
    public class AirportTaxiWayParkings : BglNode
    {

        public AirportTaxiWayParkings(BglFile bglFile, BglNode parentNode) : base(bglFile)
        {
            ParentNode = parentNode;
            DisplayLabel = "TaxiWayParkings";
        }
        public ushort Id { get; set; }
        public int Size { get; set; }
        public int NbParkings { get; set; }

        #region Methods
        public override void Read()
        {
            BinaryReader fileReader = _bglFile.FileReader;

            FilePosition = fileReader.BaseStream.Position;

            Id = fileReader.ReadUInt16();

            NodeSize = Size = fileReader.ReadInt32();

            NbParkings = fileReader.ReadUInt16();

            for (int i = 0; i < NbParkings; i++)
            {
                // With Id 61 or 173 the loop still runs NbParkings times but creates and reads
                // nothing.
                if ((Id != 61) && (Id != 173)) // No longer used by FS2020 - see 3.1.3.1.8 in the bglcomp guide
                {
                    var subNode = new AirportParkingSpot(_bglFile, this);
                    subNode.Read();

                    ChildNodes.Add(subNode);
                }
            }
        }
        #endregion
    }
}
