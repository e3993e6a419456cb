using System.IO;

namespace AcarsLib.SimObjects.BglReader
{
    /// <summary>
    /// A record of a subsection, read from the given reader.
    /// </summary>
    public abstract class Record
    {
        protected Record(ISubSection parent)
        {
            Parent = parent;
        }

        public ISubSection Parent { get; }

        public string Name { get; set; }

        public long RecordFileOffset { get; set; }

        public bool CannotHaveChildren { get; set; }

        public abstract void Read(BinaryReader fileReader);
    }
}
