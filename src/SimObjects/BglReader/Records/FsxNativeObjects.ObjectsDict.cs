using System;
using System.Collections.Generic;

namespace AcarsLib.SimObjects.BglReader.Records;

public partial class FsxNativeObjects
{
    /// <summary>
    /// Names of the simulator's own library objects by name GUID.
    /// </summary>
    public static readonly Dictionary<Guid, string> ObjectsDict = new Dictionary<Guid, string>
    {
        { new Guid("{A04B772A-6BBF-4103-B263-D479BCCE71F5}"), "RotatingBeacon_Tower" },
        { new Guid("{EEB99E2B-51DC-466E-B6A6-DBECCF855E58}"), "BrightonPalacePier" }
    };
}
