/*
 * Feeds a DataTable to the shared import logic in BaseDataTableImporter. The constructors come in
 * XPClassInfo and ElrivioTypeInfo pairs, and each one forwards the session, the type, an optional
 * logger or row-error table, and output to the base. Constructors that take a DataTable store it
 * at once; the others leave DataTable null until SetDataTable is called. CsvImporter and
 * InMemoryImporter each build one importer per unit of work, give it a table, call Import and then
 * commit.
 */
using System.Data;
using DevExpress.Xpo.Metadata;

using VELTETOR.Utils.IO;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Logging;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Base;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport
{
    /// <summary>
    /// Represents a class that imports data from a DataTable.
    /// </summary>
    /// <param name="classInfo">Can be set to <b>null</b>.</param>
    public class DataTableImporter : BaseDataTableImporter
    {
        /// <inheritdoc/>
        public override DataTable DataTable { get; protected set; }
        #region constructor
        /// <summary>
        /// Both the logger and the row-error table go to the base as null; output is passed as the
        /// last argument.
        /// </summary>
        public DataTableImporter(IElrivioSession session,
                                 XPClassInfo classInfo,
                                 DataTable dataTable,
                                 IStandardOutput output = null)
            : base(session, classInfo, null, null, output)
        {
            // classInfo can be null in this case
            DataTable = dataTable;
        }

        /// <summary>
        /// This overload passes output as null and gives the base the logger instead.
        /// </summary>
        public DataTableImporter(IElrivioSession session,
                                 XPClassInfo classInfo,
                                 DataTable dataTable,
                                 DataImportLogger importLogger)
            : base(session, classInfo, importLogger, null, null)
        {
            // classInfo can be null in this case
            DataTable = dataTable;
        }

        /// <summary>
        /// DataTable stays null here, so SetDataTable must be called before importing, as
        /// InMemoryImporter does.
        /// </summary>
        public DataTableImporter(IElrivioSession session,
                                 XPClassInfo classInfo,
                                 DataImportLogger importLogger)
            : base(session, classInfo, importLogger, null, null)
        {
        }

        /// <summary>
        /// Like the logger-only overload, but it also hands rowErrorImportTreeTable to the base;
        /// DataTable still has to be set later.
        /// </summary>
        public DataTableImporter(IElrivioSession session,
                                 XPClassInfo classInfo,
                                 DataImportLogger importLogger,
                                 DataTable rowErrorImportTreeTable)
            : base(session, classInfo, importLogger, rowErrorImportTreeTable, null)
        {
        }

        /// <summary>
        /// Same as the XPClassInfo overloads, but the type is given as an ElrivioTypeInfo.
        /// </summary>
        public DataTableImporter(IElrivioSession session,
                                 ElrivioTypeInfo typeInfo,
                                 DataTable dataTable,
                                 IStandardOutput output = null)
            : base(session, typeInfo, null, null, output)
        {
            DataTable = dataTable;
        }

        public DataTableImporter(IElrivioSession session,
                                 ElrivioTypeInfo typeInfo,
                                 DataTable dataTable,
                                 DataImportLogger importLogger)
            : base(session, typeInfo, importLogger, null, null)
        {
            DataTable = dataTable;
        }

        public DataTableImporter(IElrivioSession session,
                                 ElrivioTypeInfo typeInfo,
                                 DataImportLogger importLogger)
            : base(session, typeInfo, importLogger, null, null)
        {
        }

        public DataTableImporter(IElrivioSession session,
                                 ElrivioTypeInfo typeInfo,
                                 DataImportLogger importLogger,
                                 DataTable rowErrorImportTreeTable)
            : base(session, typeInfo, importLogger, rowErrorImportTreeTable, null)
        {
        }
        #endregion

        /// <summary>
        /// The DataTable setter is protected, so this is the only way an outside caller can give a
        /// table to an importer built without one.
        /// </summary>
        public void SetDataTable(DataTable dataTable)
        {
            DataTable = dataTable;
        }
    }
}
