/*
 * Tracks the current position of an import, so error texts can say where a problem happened. That
 * position is the target type, the data table, the current row id and the current column. It also
 * gathers the errors of one batch. Callers update the Current properties as they move through
 * cells and record problems with AddError. ThrowExceptionIfContainsError then turns the collected
 * errors into a single exception.
 */
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Metadata
{
    public class ImportInfoContext
    {
        public ImportInfoContext(ElrivioTypeInfo mainTypeInfo, DataTable dataTable)
        {
            MainTypeInfo = mainTypeInfo;
            DataTable = dataTable;
            ErrorsInBatch = new List<ImportError>();
        }
        public ElrivioTypeInfo MainTypeInfo { get; }

        public string CurrentIdOriginalValue { get; set; }
        public ImportColumn CurrentColumn { get; set; }
        public Type CurrentColumnType { get; set; }
        public DataTable DataTable { get; set; }

        public List<ImportError> ErrorsInBatch { get; }

        /// <summary>
        /// CurrentColumn must be set before calling, since its Name is read in both branches. The
        /// full form spans four lines and names the table, or the type when the table name is
        /// blank. The onlyAnalysis form is one line and always names the type.
        /// </summary>
        internal string GetOperationInfo(bool onlyAnalysis)
        {
            if (!onlyAnalysis)
            {
                return $" - Table or Type:  {(string.IsNullOrWhiteSpace(DataTable.TableName) ? MainTypeInfo.Type.Name : DataTable.TableName)}{Environment.NewLine}"+
                    $" - Row IdOriginal: {CurrentIdOriginalValue ?? "N/A"}{Environment.NewLine}"+
                    $" - Column Name:    {CurrentColumn.Name}{Environment.NewLine}"+
                    $" - Column Type:    {(CurrentColumnType == null ? "N/A" : CurrentColumnType.Name)}";
            }
            else
            {
                return $"Row type: {MainTypeInfo.Type.Name}, Row IdOriginal:{CurrentIdOriginalValue ?? "N/A"}, In Column:{CurrentColumn.Name}, Type Column: {(CurrentColumnType == null ? "N/A" : CurrentColumnType.Name)}";
            }
        }

        public void AddError(string errorMessage, bool isObjectRelatedError = false)
        {
            ErrorsInBatch.Add(new ImportError(isObjectRelatedError, errorMessage));
        }

        /// <summary>
        /// Throws when errors exist and either the options ask for it or force is true; force makes
        /// it throw even with ThrowExceptionOnImportError off. Each message in the text is followed
        /// by a blank line. The list is not cleared here, so a later call reports the same errors
        /// again.
        /// </summary>
        public void ThrowExceptionIfContainsError(ImportOptions importOptions, bool force = false)
        {
            if (ErrorsInBatch != null && ErrorsInBatch.Count > 0 && (importOptions.ThrowExceptionOnImportError | force))
            {
                StringBuilder errorsStringBuilder = new StringBuilder();
                foreach (ImportError error in ErrorsInBatch)
                {
                    errorsStringBuilder.AppendLine(error.Message);
                    errorsStringBuilder.AppendLine();
                }

                throw new InvalidOperationException(errorsStringBuilder.ToString());
            }
        }

    }
}
