using System;

namespace AcarsLib.Errors
{
    /// <summary>
    /// Thrown when items are asked of an empty FixedQueue.
    /// </summary>
    public class NoItemsInQueue : Exception
    {
    }
}
