/*
 * Groups in-memory tables with a cached import configuration; the table list starts empty, and the
 * capacity of three is only an initial size.
 */
using System.Collections.Generic;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Base;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters
{
    public class InMemoryImportSource
    {
        public CachedImportConfiguration ImportedConfiguration { get; set; }
        public List<InMemoryImportDataTable> DataTables { get; } = new List<InMemoryImportDataTable>(3);
    }
}
