using System;

namespace VELTETOR.Enterprise.BusinessModelling.Configuration
{
    public interface IClientAndDatabaseTimeCompareConfiguration
    {
        /// <summary>
        /// Konfigurace kontroly klientského a databázového času.
        /// </summary>
        bool IsClientAndDatabaseTimeCompareEnabled { get; }

        /// <summary>
        /// The largest allowed difference between client time and database time when the check is
        /// enabled.
        /// </summary>
        TimeSpan ClientAndDatabaseTimeAllowedRangeInterval { get; }
    }
}
