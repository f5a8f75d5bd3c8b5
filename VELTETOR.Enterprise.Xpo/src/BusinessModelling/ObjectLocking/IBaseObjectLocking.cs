using VELTETOR.Enterprise.Xpo;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.BusinessModelling.ObjectLocking
{
    /// <summary>
    /// Objekt, který lze 'zamknout' např. proti editaci
    /// </summary>
    public interface IBaseObjectLocking : IGuidIdentifiedObject, IXpoPersistentObject
    {
        /// <summary>
        /// Reasons the object is locked.
        /// </summary>
        IEnumerable<LockingReason> GetLockingReasons();

        /// <summary>
        /// Shows whether the object is currently locked.
        /// </summary>
        bool IsLocked { get; }
    }
}
