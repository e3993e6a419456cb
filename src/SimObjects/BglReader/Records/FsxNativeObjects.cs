/*
 * Part of a partial class whose only shown member is an empty constructor.
 */
using AcarsLib.SimObjects.BglReader.Types;

namespace AcarsLib.SimObjects.BglReader.Records;

public partial class FsxNativeObjects {

        /// <summary>
        /// Runs no code, so fields keep their default values.
        /// </summary>
        public FsxNativeObjects() {
        }
    }
