using System;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Identifikace pomoci unikátního identifikátoru rozsahu Int32 (jako primární klíč, interní databázový id).
    /// </summary>
    public interface IIntIdentifiedObject
    {
        /// <summary>
        /// Id has the same type and name as in IInt16IdentifiedObject, so one property can
        /// implement both.
        /// </summary>
        Int32 Id { get; }
    }
}
