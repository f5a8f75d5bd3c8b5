/*
 * An in-memory container for a workbook, the DataTables taken from it keyed by integer index, and
 * per-table tracking of changed rows. The constructor places an empty table at index 0.
 * MarkAsModified records row indexes in one hash set per table. IsModified is true while any set
 * is non-empty, and ClearModifiedLines drops all tracking. The workbook is loaded from an embedded
 * resource or from a byte array as Xlsx. A Workbook is created on first load and reused on later
 * loads.
 */
using DevExpress.ExpressApp;
using DevExpress.Spreadsheet;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents.Spreadsheet;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Reflection;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents.Spreadsheet
{
    public class SpreadSheetDataTableSet
    {
        public SpreadSheetDataTableSet()
        {
            // Reading DataTables creates the dictionary on demand, which is why the constructor
            // can index into it directly.
            DataTables[0] = new DataTable();
        }

        Dictionary<int, DataTable> dataTables;
        public bool SaveOnClose { get; set; }
        public string SavedSpreadsheetFileName { get; set; }
        public double Result { get; set; }
        public IWorkbook WorkBook { get; set; }

        public Dictionary<int, DataTable> DataTables
        {
            get
            {
                if (dataTables == null)
                {
                    dataTables = new Dictionary<int, DataTable>();
                }
                return dataTables;
            }
        }
        Dictionary<int, HashSet<int>> modifiedLines;

        public Dictionary<int, HashSet<int>> ModifiedLines
        {
            get
            {
                if (modifiedLines == null)
                {
                    modifiedLines = new Dictionary<int, HashSet<int>>();
                }
                return modifiedLines;
            }
        }

        /// <summary>
        /// Each table gets its own HashSet, so marking the same row twice has no extra effect. For
        /// example, marking (0, 5) twice leaves table 0 with a count of 1.
        /// </summary>
        public void MarkAsModified(int dataTableIndex, int relativeRowIndex)
        {
            if (!ModifiedLines.TryGetValue(dataTableIndex, out var rowIndexes))
            {
                rowIndexes = new HashSet<int>();
                ModifiedLines[dataTableIndex] = rowIndexes;
            }
            rowIndexes.Add(relativeRowIndex);
        }

        public void ClearModifiedLines()
        {
            // Setting the field to null, instead of clearing it, lets the getter build a fresh
            // empty dictionary on the next read.
            modifiedLines = null;
        }

        /// <summary>
        /// A table whose set is empty does not count as modified. Reading this property creates the
        /// dictionary if it is null.
        /// </summary>
        public bool IsModified => ModifiedLines.Values.Any(i=> i.Count>0);

        /// <summary>
        /// Only the contents of each table are cleared. The tables stay in the dictionary under the
        /// same indexes.
        /// </summary>
        private void ClearAllRowsAndColumns(bool clearRows, bool clearColumns)
        {
            foreach (var dataTable in DataTables.Values)
            {
                if (clearRows)
                {
                    dataTable.Rows.Clear();
                }
                if (clearColumns)
                {
                    dataTable.Columns.Clear();
                }
            }
        }
        /// <summary>
        /// Clears all rows in all datatables. 
        /// </summary>
        public void ClearAllRows()
        {
            ClearAllRowsAndColumns(true, false);
        }
        /// <summary>
        /// Clears all columns in all datatables
        /// </summary>
        public void ClearAllColumns()
        {
            ClearAllRowsAndColumns(false, true);
        }
        /// <summary>
        /// Clears all rows and columns in all datatables
        /// </summary>
        public void ClearAll()
        {
            ClearAllRowsAndColumns(true, true);
        }

        public IWorkbook GetWorkbook()
        {
            return WorkBook;
        }

        /// <summary>
        /// fileFullName is the manifest resource name. templateName is used only in the error
        /// message. A missing resource throws before WorkBook is touched. The using declaration
        /// disposes the stream when the method ends.
        /// </summary>
        public void SetWorkbookByEmbeddedResource(Assembly assembly, string fileFullName, string templateName)
        {
            using Stream resourceStream = assembly.GetManifestResourceStream(fileFullName);
            if (resourceStream == null)
            {
                throw new UserFriendlyException($"The template was not found. Name: {templateName}");
            }
            if (WorkBook == null)
            {
                WorkBook = new Workbook();
            }
            // Loading into an existing workbook replaces its document content.
            WorkBook.LoadDocument(resourceStream, DocumentFormat.Xlsx);
        }

        /// <summary>
        /// content must hold Xlsx bytes. The workbook is created only if none exists yet.
        /// </summary>
        public void LoadDocument(byte[] content)
        {
            if (WorkBook == null)
            {
                WorkBook = new Workbook();
            }
            WorkBook.LoadDocument(content, DocumentFormat.Xlsx);
        }
    }
}
