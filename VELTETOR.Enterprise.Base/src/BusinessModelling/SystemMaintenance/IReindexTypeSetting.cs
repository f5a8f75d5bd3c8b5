/*
 * Enable/disable reindex setting naming a persistent type and an optional reindexing timeout.
 */
using System;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.SystemMaintenance
{
    public interface IReindexTypeSetting : IEnableDisable
    {
        Type PersistentType { get; set; }
        TimeSpan? ReindexingTimeout { get; set; }
    }
}
