/*
 * One enable/disable cleanup setting for a persistent type: criteria, age by a named date
 * property, maximum count, batch size, direct-SQL deletion and archiving flag.
 */
using System;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.SystemMaintenance
{
    public interface ICleanTypeSetting : IEnableDisable
    {
        string CriteriaString { get; set; }
        Type PersistentType { get; set; }
        TimeSpan? OlderThanInterval { get; set; }
        bool IsDataArchivingEnabled { get; set; }
        int RemoveBatchItemCount { get; set; }
        string DrivingDateTimePropertyName { get; set; }
        bool UseDeleteByDirectSql { get; set; }
        int? MaxRecordCount { get; set; }
    }
}
