/*
 * Supplies the sequence of reindex settings to process.
 */
using System.Collections.Generic;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.SystemMaintenance
{
    public interface IReindexTypeMaintenance
    {
        IEnumerable<IReindexTypeSetting> GetReindexTypeSettings();
    }
}
