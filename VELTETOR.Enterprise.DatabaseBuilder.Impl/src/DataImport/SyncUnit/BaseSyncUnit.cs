/*
 * Reads source rows for one import unit and hands them out as DataTables, either all at once or in
 * batches. Rows come from the unit's SQL script, run through the processor's ADO wrapper, or from
 * the worksheet named after TargetType whenever SourceWorkbookData is set. Progress is kept in one
 * SyncUnitInfo record per unit, looked up by GetKeyTargetType. That record holds the completed and
 * batch indexes, a comma-separated list of failed IdOriginal values, an error flag and the largest
 * value of the NameParamSQLColumn column. The callback overload of BatchDataTablesGenerate resumes
 * after the stored batch index, and GetDataTableErrorRows rereads only the rows recorded as
 * failed.
 */
using DevExpress.Data.Filtering;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Export;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.SyncUnit
{
    /// <summary>
    /// Subclasses supply the SQL and validation scripts, the target type, the sync method and the
    /// name of the column whose maximum is stored after each save.
    /// </summary>
    public abstract class BaseSyncUnit : ISyncUnit
    {
        /// <summary>
        /// Number of rows per batch that GetBatchSize returns unless a subclass overrides it.
        /// </summary>
        public const int DEFAULT_BATCH_SIZE = 1000;

        public bool IsActive { get; set; } = true;
        public int OrderIndex { get; set; } = 1;
        public virtual IEnumerable<Type> Dependencies { get; } = Enumerable.Empty<Type>();

        public abstract Type TargetType { get; }
        public abstract TypesSyncUnitMethod TypeSyncUnitMethod { get; }

        public SyncUnitProcessor SyncUnitProcessor { get; }
        protected ILogger Logger { get; }

        public BaseSyncUnit(SyncUnitProcessor syncUnitProcessor)
        {
            SyncUnitProcessor = syncUnitProcessor;
            Logger = ElrivioLogger.Get(this);
        }

        internal virtual string GetSQLScript(IElrivioSession session, CriteriaOperator cp)
        {
            var sql = GetSQLScript(session);
            if (cp == null)
                return sql;

            // Wraps the unit's script as a derived table named X and filters it with the criteria
            // text. The bracketed property reference [IdOriginal] becomes the bare column name
            // IdOriginal, so the condition names the derived table's column.
            var resulSQL = string.Format("SELECT * FROM ({0}) AS X WHERE {1}", sql, cp.LegacyToString().Replace("[IdOriginal]", "IdOriginal"));
            Logger.LogDebug("GetSQLScript() Param(idsKeyError): " + resulSQL);
            return resulSQL;
        }

        internal virtual IDbCommand GetDbCommand(IElrivioSession session, CriteriaOperator cp = null)
        {
            // A null criteria runs the unit's script unchanged; otherwise the script is wrapped
            // and filtered.
            if (cp == null)
                return SyncUnitProcessor.AdoWrapper.CreateCommand(GetSQLScript(session));
            else
                return SyncUnitProcessor.AdoWrapper.CreateCommand(GetSQLScript(session, cp));
        }

        internal virtual DataTable GetDataTable(IElrivioSession session, CriteriaOperator cp = null)
        {
            // When a workbook is set, the whole sheet is returned and cp is not applied.
            if (SourceWorkbookData != null)
                return GetDataTableInWorkbook();

            if (cp == null)
                return SyncUnitProcessor.AdoWrapper.GetDataTable(GetSQLScript(session));
            else
                return SyncUnitProcessor.AdoWrapper.GetDataTable(GetSQLScript(session, cp));
        }

        protected abstract string GetSQLScript(IElrivioSession session);
        protected abstract string GetValidationSQLScript();
        public abstract string NameParamSQLColumn();

        /// <summary>
        /// Both paths build every batch up front and hold them all in memory at once.
        /// </summary>
        internal virtual IEnumerable<DataTable> GetBatchDataTables(IElrivioSession session)
        {
            if (SourceWorkbookData != null)
                return GetBatchDataTableInWorkbook(GetBatchSize(session));
            else
                return BatchDataTablesGenerate(session, GetBatchSize(session));
        }

        private List<DataTable> BatchDataTablesGenerate(IElrivioSession session, int batchSize)
        {
            List<DataTable> batchTables = new List<DataTable>();
            using (var cmd = GetDbCommand(session))
            using (IDataReader rdr = cmd.ExecuteReader())
            {
                DataTable tableInfo = GetTableInfoSchemaForGeneratedData(rdr);
                // Clone copies only the columns and constraints, so each batch starts with the
                // reader's schema and no rows.
                DataTable newTable = tableInfo.Clone();
                // The first table is added before any row is read. An empty result therefore gives
                // one empty table, and a row count that is an exact multiple of batchSize leaves
                // an empty last table. For example, 2000 rows with a batch size of 1000 give
                // tables of 1000, 1000 and 0 rows.
                batchTables.Add(newTable);

                int rowInBatch = 0;

                while (!rdr.IsClosed && rdr.Read())
                {
                    object[] values = new object[rdr.FieldCount];
                    rdr.GetValues(values);

                    // acceptChanges is true, so loaded rows are Unchanged. Columns marked Unique
                    // by the schema throw a ConstraintException on duplicate values within one
                    // batch.
                    newTable.LoadDataRow(values, true);
                    rowInBatch++;

                    if (rowInBatch >= batchSize)
                    {
                        newTable = tableInfo.Clone();
                        batchTables.Add(newTable);
                        rowInBatch = 0;
                    }

                }

                return batchTables;
            }
        }

        /// <summary>
        /// Streams batches to syncPostLoadTable instead of keeping them, and returns true only when
        /// the callback returned false. Batches are numbered from 1. Those numbered at or below the
        /// stored batch index are read but not delivered, so only a SyncBatchTableBatchImportCommit
        /// unit resumes after its last recorded batch; other methods start at 0 and deliver every
        /// batch.
        /// </summary>
        internal virtual bool BatchDataTablesGenerate(IElrivioSession session, Func<DataTable, int, bool> syncPostLoadTable)
        {
            int batchSize = GetBatchSize(session);
            int indexBatchSyncUnitInfo = TypeSyncUnitMethod == TypesSyncUnitMethod.SyncBatchTableBatchImportCommit ? GetIndexBatchSyncUnitInfo(session) : 0;

            if (SourceWorkbookData != null)
                return BatchDataTablesGenerateInWorkbook(batchSize, indexBatchSyncUnitInfo, syncPostLoadTable);

            using (var cmd = GetDbCommand(session))
            using (IDataReader rdr = cmd.ExecuteReader())
            {
                DataTable tableInfo = GetTableInfoSchemaForGeneratedData(rdr);
                DataTable newTable = tableInfo.Clone();

                int rowInBatch = 0;
                int indexBatchSyncUnitInfoCurent = 0;
                bool isStopped = false;

                while (!rdr.IsClosed && rdr.Read())
                {
                    object[] values = new object[rdr.FieldCount];
                    rdr.GetValues(values);

                    newTable.LoadDataRow(values, true);
                    rowInBatch++;

                    if (rowInBatch >= batchSize)
                    {
                        indexBatchSyncUnitInfoCurent++;
                        // For example, with a stored index of 2, a batch size of 1000 and 3500
                        // rows, batches 1 and 2 are skipped and batch 3 is delivered. The last 500
                        // rows become batch 4 after the loop.
                        if (indexBatchSyncUnitInfoCurent > indexBatchSyncUnitInfo && syncPostLoadTable != null) {
                            if (!syncPostLoadTable(newTable, indexBatchSyncUnitInfoCurent))
                            {
                                isStopped = true;
                                break;
                            }
                        }
                        
                        // A fresh table starts after every full batch, whether or not it was
                        // delivered.
                        newTable = tableInfo.Clone();
                        rowInBatch = 0;
                    }
                }

                // The remainder table is always numbered and passed on, even when empty. With
                // exactly 3000 rows it arrives as an empty batch 4. isStopped prevents this call
                // once the callback has already refused a batch.
                indexBatchSyncUnitInfoCurent++;
                if (!isStopped && indexBatchSyncUnitInfoCurent > indexBatchSyncUnitInfo && syncPostLoadTable != null)
                {
                    if (!syncPostLoadTable(newTable, indexBatchSyncUnitInfoCurent))
                        isStopped = true;
                }

                return isStopped;
            }
        }

        /// <summary>
        /// Builds a row-less table whose columns mirror the reader's schema table. A reader with no
        /// fields gives a table with no columns.
        /// </summary>
        private static DataTable GetTableInfoSchemaForGeneratedData(IDataReader rdr)
        {
            DataTable results = new DataTable();
            if (rdr.FieldCount > 0)
            {
                using (DataTable tableInfo = rdr.GetSchemaTable())
                {
                    using (DataTable tableCopy = tableInfo?.Copy())
                    {
                        if (tableCopy != null)
                        {
                            foreach (DataRow matrixRow in tableCopy.Rows)
                            {
                                // Each schema row becomes one column, taking its name, type,
                                // uniqueness, nullability and auto-increment flag from the
                                // ColumnName, DataType, IsUnique, AllowDBNull and IsAutoIncrement
                                // entries.
                                DataColumn newColumn = new DataColumn(Convert.ToString(matrixRow["ColumnName"]),
                                    (Type)matrixRow["DataType"])
                                {
                                    Unique = (bool)matrixRow["IsUnique"],
                                    AllowDBNull = (bool)matrixRow["AllowDBNull"],
                                    AutoIncrement = (bool)matrixRow["IsAutoIncrement"]
                                };

                                results.Columns.Add(newColumn);
                            }
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Returns the source rows whose IdOriginal is in the stored failed-id list. With no stored
        /// ids, it returns an empty table that has the source's columns.
        /// </summary>
        public DataTable GetDataTableErrorRows(IElrivioSession session)
        {
            DataTable dataTable = null;

            string idsKeyError = GetIdsKeyErrorSyncUnitInfo(session);
            CriteriaOperator cp = null;
            if (idsKeyError != null && !string.IsNullOrEmpty(idsKeyError))
            {
                // Ids are queried in chunks of 1450 per IN condition, and the chunks are merged
                // into the first result by ImportRow. For example, 3000 ids give queries for ids
                // 0–1449, 1450–2899 and 2900–2999.
                int MAX_CONTITION_OPERATOR = 1450;
                var idsKeyErrors = idsKeyError.Split(',');
                if (idsKeyErrors.Length > 0)
                {
                    Logger.LogDebug("GetDataTableErrorRows() Param(idsKeyError): " + idsKeyError);
                    if (SourceWorkbookData != null)
                    {
                        // In the workbook case the whole sheet is filtered in memory, matching the
                        // IdOriginal cell text against each id as a string, so no chunking is
                        // needed.
                        var idsKeyErrorSet = new HashSet<string>(idsKeyErrors);
                        DataTable dataTableWorkbook = GetDataTableInWorkbook();
                        dataTable = dataTableWorkbook.Clone();
                        foreach (DataRow row_Imp in dataTableWorkbook.Rows)
                            if (idsKeyErrorSet.Contains(Convert.ToString(row_Imp["IdOriginal"])))
                                dataTable.ImportRow(row_Imp);
                        return dataTable;
                    }

                    int loop = 0;
                    do
                    {
                        cp = new InOperator("IdOriginal", idsKeyErrors.Skip(loop).Take(MAX_CONTITION_OPERATOR));
                        if (dataTable == null)
                        {
                            dataTable = GetDataTable(session, cp);
                        }
                        else
                        {
                            foreach (DataRow row_Imp in GetDataTable(session, cp).Rows)
                                dataTable.ImportRow(row_Imp);
                        }
                        
                        loop += MAX_CONTITION_OPERATOR;
                    } while (loop < idsKeyErrors.Length);

                    return dataTable;
                }
            }

            // Reached only when no failed ids are stored; only the column layout is returned.
            if (SourceWorkbookData != null)
                return GetTableInfoSchemaForGeneratedDataInWorkBook();

            // cp is still null here, so the unit's full script runs, but only its schema is read
            // and no rows are loaded.
            using (var cmd = GetDbCommand(session, cp))
            using (IDataReader rdr = cmd.ExecuteReader())
            {
                return GetTableInfoSchemaForGeneratedData(rdr);
            }

        }        

        public virtual int GetBatchSize(IElrivioSession session)
        {
            return DEFAULT_BATCH_SIZE;
        }

        public virtual int GetIndexSyncUnitInfo(IElrivioSession session)
        {
            // Returns the stored completed index, or 0 when the unit has no record. While a batch
            // run is open, SaveEndBatchSyncUnitInfo has already stored the current processor
            // index, so one is subtracted: a stored 5 with BatchRuning set gives 4.
            SyncUnitInfo finditem = session.Query<SyncUnitInfo>().FirstOrDefault(f => (f.SyncUnitType == GetKeyTargetType()));
            if (finditem == null)
                return 0;
            else
            {
                if (!finditem.BatchRuning)
                    return finditem.IndexSyncUnitInfo;
                else
                    return finditem.IndexSyncUnitInfo - 1;
            }
        }

        public virtual int GetIndexBatchSyncUnitInfo(IElrivioSession session)
        {
            // Returns 0 when there is no record, so every batch is delivered.
            SyncUnitInfo finditem = session.Query<SyncUnitInfo>().FirstOrDefault(f => (f.SyncUnitType == GetKeyTargetType()));
            if (finditem == null)
                return 0;
            else
                return finditem.IndexBatchSyncUnitInfo;
        }

        public virtual string GetIdsKeyErrorSyncUnitInfo(IElrivioSession session)
        {
            // Returns null when there is no record. After a batch with no failures it returns an
            // empty string, which GetDataTableErrorRows also treats as no errors.
            SyncUnitInfo finditem = session.Query<SyncUnitInfo>().FirstOrDefault(f => (f.SyncUnitType == GetKeyTargetType()));
            if (finditem == null)
                return null;
            else
                return finditem.IdsKeyError;
        }

        public virtual void SaveEndSyncUnitInfo(IElrivioSession session, DataTable dataTable)
        {
            // Marks the unit as fully done: it stamps UTC completion time, stores the processor's
            // index and clears failed ids, the batch state and the error flag. A missing record is
            // created. This method does not commit the session.
            SyncUnitInfo finditem = session.Query<SyncUnitInfo>().FirstOrDefault(f => (f.SyncUnitType == GetKeyTargetType()));
            if (finditem != null)
            {
                finditem.LastCompletedSynchronized = DateTime.UtcNow;
                finditem.IndexSyncUnitInfo = SyncUnitProcessor.IndexSyncUnitInfo;
                finditem.IdsKeyError = null;
                finditem.BatchRuning = false;
                finditem.IndexBatchSyncUnitInfo = 0;
                finditem.IsError = false;
            }
            else
            {
                // A new record leaves BatchRuning and IndexBatchSyncUnitInfo at their defaults.
                finditem = new SyncUnitInfo(session.Session)
                {
                    LastCompletedSynchronized = DateTime.UtcNow,
                    SyncUnitType = GetKeyTargetType(),
                    IndexSyncUnitInfo = SyncUnitProcessor.IndexSyncUnitInfo,
                    IdsKeyError = null,
                    IsError = false
                };
            }

            SaveParamSQLColumnValue(dataTable, finditem);
        }

        public virtual void SaveResetSyncUnitInfo(IElrivioSession session)
        {
            // Stores one less than the processor's index and clears the batch state and failed
            // ids. When no record exists, nothing is created.
            SyncUnitInfo finditem = session.Query<SyncUnitInfo>().FirstOrDefault(f => (f.SyncUnitType == GetKeyTargetType()));
            if (finditem != null)
            {
                finditem.IndexSyncUnitInfo = SyncUnitProcessor.IndexSyncUnitInfo - 1;
                finditem.IdsKeyError = null;
                finditem.BatchRuning = false;
                finditem.IndexBatchSyncUnitInfo = 0;
            }
        }

        public virtual void SaveEndBatchSyncUnitInfo(IElrivioSession session, int indexBatchSyncUnitInfo, DataTable dataTable, string inOperatorNOK = null)
        {
            // A null list is stored as an empty string, which later reads as no failed rows.
            if (inOperatorNOK == null)
                inOperatorNOK = string.Empty;

            // Records one finished batch, keeping BatchRuning set so that GetIndexSyncUnitInfo
            // reports the previous index until SaveEndSyncUnitInfo runs.
            SyncUnitInfo finditem = new XPQuery<SyncUnitInfo>(session.Session).FirstOrDefault(f => (f.SyncUnitType == GetKeyTargetType()));
            if (finditem != null)
            {
                finditem.IndexSyncUnitInfo = SyncUnitProcessor.IndexSyncUnitInfo;
                finditem.IndexBatchSyncUnitInfo = indexBatchSyncUnitInfo;
                finditem.IdsKeyError = inOperatorNOK;
                finditem.BatchRuning = true;
                finditem.IsError = false;
            }
            else
            {
                finditem = new SyncUnitInfo(session.Session)
                {
                    IndexSyncUnitInfo = SyncUnitProcessor.IndexSyncUnitInfo,
                    IndexBatchSyncUnitInfo = indexBatchSyncUnitInfo,
                    SyncUnitType = GetKeyTargetType(),
                    IdsKeyError = inOperatorNOK,
                    BatchRuning = true,
                    IsError = false
                };
            }

            SaveParamSQLColumnValue(dataTable, finditem);
        }

        public virtual void SaveErrorUnitInfo(IElrivioSession session)
        {
            // Sets only the error flag and leaves the indexes and failed ids untouched, creating a
            // bare record if none exists.
            SyncUnitInfo finditem = session.Query<SyncUnitInfo>().FirstOrDefault(f => (f.SyncUnitType == GetKeyTargetType()));
            if (finditem != null)
                finditem.IsError = true;
            else
                finditem = new SyncUnitInfo(session.Session) { SyncUnitType = GetKeyTargetType(), IsError = true };
        }

        /// <summary>
        /// Stores the column's maximum by type. A DateTime goes to LastDateTimeParamSQL and an int
        /// to LastIntParamSQL. A decimal is truncated into LastIntParamSQL, so 12.9 becomes 12.
        /// Other types, and the DBNull that Compute gives for an empty table, leave the record
        /// unchanged.
        /// </summary>
        private void SaveParamSQLColumnValue(DataTable dataTable, SyncUnitInfo finditem)
        {
            string paramSQLColumn = NameParamSQLColumn();
            if (dataTable != null && !string.IsNullOrEmpty(paramSQLColumn) && dataTable.Columns.Contains(paramSQLColumn))
            {
                // The column name is wrapped in brackets so names with spaces or symbols still
                // parse in the expression.
                var value = dataTable.Compute("max([" + paramSQLColumn + "])", string.Empty);
                if (value is DateTime)
                {
                    DateTime dateDivision = (DateTime)value;
                    finditem.LastDateTimeParamSQL = dateDivision;
                }
                else if (value is int)
                {
                    int intDivision = (int)value;
                    finditem.LastIntParamSQL = intDivision;
                }
                else if (value is decimal)
                {
                    decimal decimalDivision = (decimal)value;
                    finditem.LastIntParamSQL = (int)decimalDivision;
                }
            }
        }

        public virtual DateTime GetLastDateTimeParamSQLSyncUnitInfo(Session session)
        {
            string nameParamSQLColumn = NameParamSQLColumn();
            SyncUnitInfo finditem = new XPQuery<SyncUnitInfo>(session).FirstOrDefault(f => (f.SyncUnitType == GetKeyTargetType()));
            // With no record, this returns SqlDateTime.MinValue, the smallest date a SQL Server
            // datetime column accepts.
            if (finditem == null)
                return SqlDateTime.MinValue.Value;
            else
                return finditem.LastDateTimeParamSQL;
        }

        public virtual bool SetLastDateTimeParamSQLSyncUnitInfo(Session session, DateTime value)
        {
            SyncUnitInfo finditem = new XPQuery<SyncUnitInfo>(session).FirstOrDefault(f => (f.SyncUnitType == GetKeyTargetType()));
            // Returns false and creates nothing when the unit has no record.
            if (finditem != null)
            {
                finditem.LastDateTimeParamSQL = value;
                return true;
            }

            return false;
        }

        public virtual int GetLastIntParamSQLSyncUnitInfo(Session session)
        {
            SyncUnitInfo finditem = new XPQuery<SyncUnitInfo>(session).FirstOrDefault(f => (f.SyncUnitType == GetKeyTargetType()));
            if (finditem == null)
                return 0;
            else
                return finditem.LastIntParamSQL;
        }

        public virtual bool SetLastIntParamSQLSyncUnitInfo(Session session, int value)
        {
            SyncUnitInfo finditem = new XPQuery<SyncUnitInfo>(session).FirstOrDefault(f => (f.SyncUnitType == GetKeyTargetType()));
            // Like the DateTime setter, this returns false without creating a record.
            if (finditem != null)
            {
                finditem.LastIntParamSQL = value;
                return true;
            }

            return false;
        }

        public virtual bool PreValidationData(IElrivioSession session)
        {
            string validationSQLScript = GetValidationSQLScript();
            // A null or empty validation script passes. Otherwise any returned row fails the unit:
            // the row count and up to 20 rows are logged, showing the first two columns as
            // IdOriginal and text when at least two exist.
            if (!string.IsNullOrEmpty(validationSQLScript))
            {
                using (DataTable dataTableError = SyncUnitProcessor.AdoWrapper.GetDataTable(validationSQLScript))
                {
                    if (dataTableError.Rows.Count > 0)
                    {
                        SyncUnitProcessor.DataImportLogger.LogError(string.Format("Error source data for {1}, count error data: {0}. Top 20 rows:", dataTableError.Rows.Count, TargetType.Name));
                        if (dataTableError.Columns.Count >= 2)
                        {
                            dataTableError.Rows.Cast<DataRow>().Take(20).ToList().ForEach(f =>
                            {
                                SyncUnitProcessor.DataImportLogger.LogError(string.Format("    Error source data: IdOriginal: {0} - {1}", f[0], f[1]));
                            });
                        }
                        return false;
                    }
                }
            }

            return true;
        }

        public virtual string GetKeyTargetType()
        {
            // The key is the concrete subclass's full name, a colon, and the target type's name,
            // for example "Ns.CustomerUnit:Customer". Units that share both parts share one
            // record.
            return string.Format("{0}:{1}", this.GetType().FullName, this.TargetType.Name.ToString());
        }

        /// <summary>
        /// When set, every read path uses the worksheet whose name exactly equals TargetType.Name.
        /// </summary>
        public Workbook SourceWorkbookData { get; internal set; }

        private DataTable GetDataTableInWorkbook()
        {
            // A missing sheet is logged as a warning and yields a row-less table with a single
            // IdOriginal column.
            var sheet = SourceWorkbookData.Worksheets.FirstOrDefault(f => f.Name == TargetType.Name);
            if (sheet is null)
            {
                SyncUnitProcessor.DataImportLogger.LogWarning($"Table name {TargetType.Name} In Workbook not found.");
                return new DataTable() { Columns = { "IdOriginal" } };
            }

            // The used data range is exported, with its first row taken as column names.
            var workSheetRange = sheet.GetDataRange();
            bool firstRowContainsColumnNames = true;
            var result = sheet.CreateDataTable(workSheetRange, firstRowContainsColumnNames);

            for (int col = 0; col < workSheetRange.ColumnCount; col++)
            {
                // Row 0 of the range is the header row, so this compares the data cells against
                // the first data cell type. A column whose cells differ in type is widened to nullable
                // string so that the export does not fail.
                var dataType = workSheetRange[Math.Min(1, workSheetRange.RowCount - 1), col].Value.Type;
                for (int row = 2; row < workSheetRange.RowCount; row++)
                {
                    var dataTypeRow = workSheetRange[row, col].Value.Type;
                    if (dataType != dataTypeRow)
                    {
                        result.Columns[col].DataType = typeof(string);
                        result.Columns[col].AllowDBNull = true;
                        break;
                    }
                }
            }

            var exporter = sheet.CreateDataTableExporter(workSheetRange, result, firstRowContainsColumnNames);
            // The handler is attached only for this export. Cells holding spreadsheet error values
            // throw; other conversion failures keep the exporter's default action.
            exporter.CellValueConversionError += Exporter_CellValueConversionError;
            exporter.Export();
            exporter.CellValueConversionError -= Exporter_CellValueConversionError;

            // After export, string cells holding exactly "NULL" become real nulls. This applies
            // only to string-typed columns, including those widened above.
            result.AsEnumerable().ToList().ForEach(r =>
            {
                result.Columns.OfType<DataColumn>().Where(c => c.DataType == typeof(string)).Select(c => c.ColumnName).ToList().ForEach(c =>
                {
                    if (r.Field<string>(c) == "NULL")
                        r.SetField<string>(c, null);

                });
            });

            return result;
        }

        void Exporter_CellValueConversionError(object sender, CellValueConversionErrorEventArgs e)
        {
            // The exception reports the cell's row and column indexes and its formula, so the bad
            // cell can be found in the sheet.
            if (e.CellValue.IsError)
                throw new InvalidOperationException($"Workbook Error: Cell Value: '{e.CellValue}' Error: '{e.CellValue.ErrorValue.Description}' in row: {e.Cell.RowIndex} cell: {e.Cell.ColumnIndex} formula: '{e.Cell.Formula}'");
        }

        /// <summary>
        /// An empty sheet yields no batches.
        /// </summary>
        private List<DataTable> GetBatchDataTableInWorkbook(int batchSize)
        {
            // The whole sheet is loaded first and then sliced. Unlike the database path, an exact
            // multiple of batchSize leaves no trailing empty table: 2500 rows with a batch size of
            // 1000 give tables of 1000, 1000 and 500 rows.
            DataTable dataTableData = GetDataTableInWorkbook();

            List<DataTable> batchTables = new List<DataTable>();
            int rowsProcessed = 0;
            do
            {
                if (dataTableData.Rows.Count == 0)
                    break;

                // CopyToDataTable builds each slice as a new table with the sheet table's schema.
                DataTable dtCopySheet = dataTableData.Rows.Cast<DataRow>().Skip(rowsProcessed).Take(batchSize).CopyToDataTable();
                batchTables.Add(dtCopySheet);
                rowsProcessed += batchSize;
            } while (rowsProcessed < dataTableData.Rows.Count);

            return batchTables;
        }

        /// <summary>
        /// Workbook form of the callback path. Batches are numbered from 1 and those at or below
        /// indexBatchSyncUnitInfoInit are skipped. An empty sheet makes no callback and returns
        /// false, and no empty remainder batch is sent.
        /// </summary>
        private bool BatchDataTablesGenerateInWorkbook(int batchSize, int indexBatchSyncUnitInfoInit, Func<DataTable, int, bool> syncPostLoadTable)
        {
            DataTable dataTableData = GetDataTableInWorkbook();

            bool isStopped = false;
            int rowsProcessed = 0;
            int batchIndex = 0;
            do
            {
                if (dataTableData.Rows.Count == 0)
                    break;

                DataTable dtCopySheet = dataTableData.Rows.Cast<DataRow>().Skip(rowsProcessed).Take(batchSize).CopyToDataTable();

                batchIndex++;
                if (batchIndex > indexBatchSyncUnitInfoInit && syncPostLoadTable != null)
                {
                    if (!syncPostLoadTable(dtCopySheet, batchIndex))
                    {
                        isStopped = true;
                        break;
                    }
                }

                rowsProcessed += batchSize;
            } while (rowsProcessed < dataTableData.Rows.Count);

            return isStopped;
        }

        /// <summary>
        /// Applies the same type widening as GetDataTableInWorkbook but exports no cells, so the
        /// result has columns and no rows.
        /// </summary>
        private DataTable GetTableInfoSchemaForGeneratedDataInWorkBook()
        {
            var sheet = SourceWorkbookData.Worksheets.FirstOrDefault(f => f.Name == TargetType.Name);
            if (sheet is null)
            {
                SyncUnitProcessor.DataImportLogger.LogWarning($"Table name {TargetType.Name} In Workbook not found.");
                return new DataTable() { Columns = { "IdOriginal" } };
            }

            var workSheetRange = sheet.GetDataRange();
            bool firstRowContainsColumnNames = true;
            var result = sheet.CreateDataTable(workSheetRange, firstRowContainsColumnNames);

            for (int col = 0; col < workSheetRange.ColumnCount; col++)
            {
                var dataType = workSheetRange[Math.Min(1, workSheetRange.RowCount - 1), col].Value.Type;
                for (int row = 2; row < workSheetRange.RowCount; row++)
                {
                    var dataTypeRow = workSheetRange[row, col].Value.Type;
                    if (dataType != dataTypeRow)
                    {
                        result.Columns[col].DataType = typeof(string);
                        result.Columns[col].AllowDBNull = true;
                        break;
                    }
                }
            }

            return result;
        }

        public virtual string GetCustomDateTimeFormats()
        {
            return null;
        }
    }
}
