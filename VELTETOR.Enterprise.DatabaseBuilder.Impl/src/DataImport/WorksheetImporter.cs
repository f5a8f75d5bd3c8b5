/*
 * Turns one Excel worksheet into a DataTable that the base importer then turns into business
 * objects. The constructors either take a Worksheet directly or load an xlsx document from a path,
 * byte array or stream. For a path or byte array, they pick the sheet named after the target
 * type's class name and fall back to the first sheet; for a stream, they always take the first
 * sheet. The DataTable is built lazily on first access: the first row of the used range supplies
 * the column names and each later row becomes a data row. Import wraps any failure with the
 * worksheet name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using DevExpress.Spreadsheet;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Base;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Logging;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport;

public class WorksheetImporter : BaseDataTableImporter
{
    /// <summary>
    /// Cache filled by InitDataTable on the first DataTable read, or set directly through the
    /// protected setter.
    /// </summary>
    private DataTable dataTable;

    public Worksheet Worksheet { get; }

    public override DataTable DataTable
    {
        get
        {
            // Building is deferred, so formula recalculation and sheet parsing cost nothing until
            // the importer actually reads data.
            if (dataTable == null)
                InitDataTable();
            return dataTable;
        }
        protected set => dataTable = value;
    }


    public WorksheetImporter(IElrivioSession session, XPClassInfo classInfo, Worksheet worksheet)
        : base(session, classInfo)
    {
        Worksheet = worksheet;
    }

    public WorksheetImporter(IElrivioSession session, XPClassInfo classInfo, Worksheet worksheet,
        DataImportLogger importLogger)
        : base(session, classInfo, importLogger)
    {
        Worksheet = worksheet;
    }

    public WorksheetImporter(IElrivioSession session, ElrivioTypeInfo typeInfo, Worksheet worksheet)
        : base(session, typeInfo)
    {
        Worksheet = worksheet;
    }

    public WorksheetImporter(IElrivioSession session, ElrivioTypeInfo typeInfo, Worksheet worksheet,
        DataImportLogger importLogger)
        : base(session, typeInfo, importLogger)
    {
        Worksheet = worksheet;
    }

    public WorksheetImporter(IElrivioUnitOfWork session, XPClassInfo classInfo, string documentPath)
        : base(session, classInfo)
    {
        var workbook = new Workbook();
        workbook.LoadDocument(documentPath, DocumentFormat.Xlsx);
        // The match is exact and case-sensitive, so a sheet named "customer" does not match a type
        // named Customer.
        Worksheet = workbook.Worksheets.FirstOrDefault(f => f.Name == classInfo.ClassType.Name);
        Worksheet ??= workbook.Worksheets[0];
    }

    public WorksheetImporter(IElrivioUnitOfWork session, XPClassInfo classInfo, byte[] documentData)
        : base(session, classInfo)
    {
        var workbook = new Workbook();
        workbook.LoadDocument(documentData, DocumentFormat.Xlsx);
        Worksheet = workbook.Worksheets.FirstOrDefault(f => f.Name == classInfo.ClassType.Name);
        Worksheet ??= workbook.Worksheets[0];
    }

    public WorksheetImporter(IElrivioUnitOfWork session, XPClassInfo classInfo, Stream documentData)
        : base(session, classInfo)
    {
        var workbook = new Workbook();
        workbook.LoadDocument(documentData, DocumentFormat.Xlsx);
        // Unlike the path and byte-array overloads, this never looks up a sheet by type name.
        Worksheet = workbook.Worksheets[0];
    }

    public WorksheetImporter(IElrivioUnitOfWork session, ElrivioTypeInfo typeInfo, string documentPath)
        : base(session, typeInfo)
    {
        var workbook = new Workbook();
        workbook.LoadDocument(documentPath, DocumentFormat.Xlsx);
        Worksheet = workbook.Worksheets.FirstOrDefault(f => f.Name == typeInfo.Type.Name);
        Worksheet ??= workbook.Worksheets[0];
    }

    public WorksheetImporter(IElrivioUnitOfWork session, ElrivioTypeInfo typeInfo, byte[] documentData)
        : base(session, typeInfo)
    {
        var workbook = new Workbook();
        workbook.LoadDocument(documentData, DocumentFormat.Xlsx);
        Worksheet = workbook.Worksheets.FirstOrDefault(f => f.Name == typeInfo.Type.Name);
        Worksheet ??= workbook.Worksheets[0];
    }

    public WorksheetImporter(IElrivioUnitOfWork session, ElrivioTypeInfo typeInfo, Stream documentData)
        : base(session, typeInfo)
    {
        var workbook = new Workbook();
        workbook.LoadDocument(documentData, DocumentFormat.Xlsx);
        Worksheet = workbook.Worksheets[0];
    }

    private void InitDataTable()
    {
        // Recalculates formulas first, so the values read below reflect current results rather
        // than stale cached ones.
        Worksheet.Calculate();
        var dataRange = Worksheet.GetDataRange();

        dataTable = new DataTable(Worksheet.Name);
        dataTable.BeginInit();

        // A used range with zero rows has no header row to name columns from.
        if (dataRange.RowCount == 0)
            throw new InvalidOperationException(
                $"Worksheet '{Worksheet.Name}' does not have a headers (first row with column names)!");

        for (var columnIndex = 0; columnIndex < dataRange.ColumnCount; columnIndex++)
        {
            // Every header becomes an object-typed column. DataColumnCollection rejects duplicate
            // names, so two identical headers make Add throw.
            var value = dataRange[0, columnIndex].Value.ToString();
            dataTable.Columns.Add(new DataColumn(value, typeof(object)));
        }

        // Turns off notifications, index maintenance and constraint checks while the rows are
        // bulk-added; EndLoadData turns them back on.
        dataTable.BeginLoadData();

        // Starts at 1 to skip the header. For example, a range of 3 rows by 2 columns yields 2
        // columns and 2 data rows.
        for (var rowIndex = 1; rowIndex < dataRange.RowCount; rowIndex++)
        {
            // Rows.Add() with no arguments appends an empty row, whose cells are then filled one
            // by one.
            var dataRow = dataTable.Rows.Add();
            for (var columnIndex = 0; columnIndex < dataRange.ColumnCount; columnIndex++)
            {
                var workbookCell = dataRange[rowIndex, columnIndex];
                var workbookCellValue = workbookCell.Value;

                object value = null;
                if (!workbookCellValue.IsEmpty)
                {
                    // The first matching test wins, so a cell that passes the date test is stored
                    // as DateTime and is never reached by the numeric branch.
                    if (workbookCellValue.IsText)
                        value = workbookCellValue.TextValue;
                    else if (workbookCellValue.IsBoolean)
                        value = workbookCellValue.BooleanValue;
                    else if (workbookCellValue.IsDateTime)
                        value = workbookCellValue.DateTimeValue;
                    else if (workbookCellValue.IsNumeric)
                        value = workbookCellValue.NumericValue;
                    else if (workbookCellValue.IsError)
                        throw new InvalidOperationException(
                            $"Workbook Error: Cell Value: '{workbookCellValue}' Error: '{workbookCellValue.ErrorValue.Description}' in row: {workbookCell.RowIndex} cell: {workbookCell.ColumnIndex} formula: '{((CellRange)workbookCell).Formula}'");
                }

                // Empty cells, and values that fit none of the tested kinds, are assigned null.
                dataRow[columnIndex] = value;
            }
        }

        dataTable.EndLoadData();
        dataTable.EndInit();
    }

    public override HashSet<ElrivioBaseObject> Import(Parameters.ImportOptions importOptions)
    {
        try
        {
            return base.Import(importOptions);
        }
        catch (Exception ex)
        {
            // Keeps the original exception as InnerException and adds which worksheet failed,
            // which helps when several sheets are imported in turn.
            throw new InvalidOperationException($"Error occurred while importing Worksheet '{Worksheet.Name}'.", ex);
        }
    }
}
