using System;


namespace VELTETOR.Enterprise.Xpo.Model
{
    /// <summary>
    /// Xpo flags that can be assigned during entity/property construction.
    /// </summary>
    [Flags]
    public enum XpoFlags : uint
    {
        /// <summary>
        /// Validate extra on commit.
        /// </summary>
        ValidateExtraOnCommit = 0x01,

        /// <summary>
        /// Aggregated.
        /// </summary>
        Aggregated = 0x02,

        /// <summary>
        /// Not cloneable.
        /// </summary>
        NonCloneable = 0x04,

        /// <summary>
        /// Delayed.
        /// </summary>
        Delayed = 0x08
    }
}
