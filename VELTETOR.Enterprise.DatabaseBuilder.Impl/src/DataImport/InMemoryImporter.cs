/*
 * Imports each data table of an in-memory source into the database, using one unit of work per
 * table. Import creates a DataImportLogger and keeps it in ImportLogger so callers can read it
 * afterwards. For each table it then builds a DataTableImporter for the table's type, hands it the
 * table and the source's imported configuration, runs it and commits. Tables are processed in the
 * order the source lists them, and each table is committed before the next one starts.
 */
using System.Data;
using DevExpress.Xpo;

using VELTETOR.Utils;
using VELTETOR.Utils.IO;
using VELTETOR.Utils.Logging;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Logging;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Base;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport
{
    public class InMemoryImporter
    {
        public IUnitOfWorkFactory UnitOfWorkFactory { get; }
        public IStandardOutput Output { get; }

        public InMemoryImportSource Source { get; }

        public DataImportLogger ImportLogger { get; private set; }

        public InMemoryImporter(IUnitOfWorkFactory unitOfWorkFactory,
                                InMemoryImportSource inMemoryImportSource,
                                IStandardOutput output = default)
        {
            // Only the factory is checked here; the source is stored as given.
            ElrivioArgumentException.ThrowIfNull(unitOfWorkFactory, nameof(unitOfWorkFactory));
            UnitOfWorkFactory = unitOfWorkFactory;
            Output = output;
            Source = inMemoryImportSource;
        }

        public void Import(ImportOptions importOptions)
        {
            ImportInternal(importOptions);
        }

        private void ImportInternal(ImportOptions importOptions)
        {
            var localSharedLogger = ElrivioLogger.Get(this);

            // Each call replaces the previous logger, so ImportLogger reflects only the most
            // recent import.
            ImportLogger = new DataImportLogger(localSharedLogger, Output);

            foreach (var inMemoryDataTable in Source.DataTables)
            {
                using var uow = UnitOfWorkFactory.CreateUnitOfWork();

                using var dataTableImporter = new DataTableImporter(uow, inMemoryDataTable.TypeInfo, ImportLogger);
                dataTableImporter.SetDataTable(inMemoryDataTable.DataTable);
                dataTableImporter.ImportedConfiguration = Source.ImportedConfiguration;
                dataTableImporter.Import(importOptions);

                // Because each table commits separately, tables that were already committed stay
                // saved if a later table throws.
                uow.CommitChanges();
            }
        }
    }
}
