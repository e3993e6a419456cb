using System.Collections.Generic;

namespace AcarsLib.SimObjects.BglReader
{
    /// <summary>
    /// A subsection of a .bgl section, holding the records read from it.
    /// </summary>
    public interface ISubSection
    {
        List<Record> Records { get; }
    }
}
