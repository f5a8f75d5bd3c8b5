using System;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Read-only here; the insert time is set by the persistence layer, not by callers.
    /// </summary>
    public interface IDateInsert
    {
        /// <summary>
        /// Datum vlozeni do datove banky.
        /// </summary>
        DateTime DateInsert { get; }
    }
}
