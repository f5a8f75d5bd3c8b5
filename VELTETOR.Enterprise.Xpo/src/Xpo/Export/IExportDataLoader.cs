/*
 * Export loading driven by OptimizedExportSettings: a row count, root group rows and data rows,
 * plus a server-mode flag.
 */
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xpo.Export
{
    public interface IExportDataLoader
    {
        bool IsServerMode { get; }

        int LoadRowCount(OptimizedExportSettings settings);
        IEnumerable<ExportDataGroupRow> LoadRootGroups(OptimizedExportSettings settings);
        IEnumerable<ExportDataRow> LoadRows(OptimizedExportSettings settings);
    }
}
