using System.Collections.Generic;

namespace AcarsLib.SimObjects.BglReader
{
    /// <summary>
    /// A record read from a .bgl file, with the records nested in it.
    /// </summary>
    public class BglNode
    {
        protected readonly BglFile _bglFile;

        public BglNode(BglFile bglFile)
        {
            _bglFile = bglFile;
            ChildNodes = new List<BglNode>();
        }

        public long FilePosition { get; set; }

        public long NodeSize { get; set; }

        public string DisplayLabel { get; set; }

        public BglNode ParentNode { get; set; }

        public List<BglNode> ChildNodes { get; }

        public ushort SectionId { get; set; }

        /// <summary>
        /// Reads the node from the file reader's current position.
        /// </summary>
        public virtual void Read()
        {
        }
    }
}
