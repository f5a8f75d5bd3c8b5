using System;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Read-only for consumers, like DateInsert.
    /// </summary>
    public interface IDateUpdate
    {
        /// <summary>
        /// Datum posledni identifikovane modifikace datove banky.
        /// </summary>
        DateTime DateUpdate { get; }
    }
}
