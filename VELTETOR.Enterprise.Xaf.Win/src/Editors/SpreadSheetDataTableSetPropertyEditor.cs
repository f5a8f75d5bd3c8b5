/*
 * Shows a SpreadSheetDataTableSet in a spreadsheet control and keeps its DataTables in step with
 * the cells. On read, the stored workbook is copied into the control and each mapped region is
 * filled from its DataTable; on every cell edit, the owning object is marked modified and the
 * affected rows are flagged. When the object space commits, modified data is exported from each
 * region back into its DataTable. The region map comes from a sibling property named by
 * SpreadsheetRegionMapPropertyAttribute, or is a default map, and is built lazily on first use.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Export;
using DevExpress.XtraEditors;
using DevExpress.XtraSpreadsheet;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents.Spreadsheet;
using VELTETOR.Enterprise.Xaf.Win.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
  [PropertyEditor(typeof(SpreadSheetDataTableSet), "DataTablePropertyEditor", true)]
  public class SpreadSheetDataTableSetPropertyEditor : WinPropertyEditor
  {
    #region Event
    public delegate void BeforeFillEventHandler(object sender, EventArgs e);
    public event BeforeFillEventHandler BeforeReadValueCore;
    /// <summary>
    /// Raises BeforeReadValueCore with this editor as sender and fresh arguments, whatever sender
    /// and args are passed in.
    /// </summary>
    protected void DoBeforeReadEvent(object sender, EventArgs e)
    {
      if (BeforeReadValueCore != null)
      {
        BeforeReadValueCore(this, new EventArgs());
      }
    }
    #endregion

    /// <summary>
    /// Shared by all regions; it is cleared before each region's export and filled by
    /// Exporter_CellValueConversionError.
    /// </summary>
    private StringBuilder cellValueConversionErrorLog;
    private SpreadsheetRegionMap spreadsheetRegionMap;

    public SpreadSheetDataTableSetPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model)
    {
    }
    public XafSpreadsheetControl XafSpreadsheetControl { get => (XafSpreadsheetControl)Control; }
    private StringBuilder CellValueConversionErrorLog
    {
      get
      {
        if (cellValueConversionErrorLog is null)
          cellValueConversionErrorLog = new StringBuilder();
        return cellValueConversionErrorLog;
      }
    }

    /// <summary>
    /// First access also sets the control's Enabled state, so the control must already exist,
    /// because UpdateControlEnabledStatus throws otherwise.
    /// </summary>
    private SpreadsheetRegionMap SpreadsheetRegionMap
    {
      get
      {
        if (spreadsheetRegionMap is null)
        {
          InitSpreadsheetRegionMap();
          UpdateControlEnabledStatus(spreadsheetRegionMap);
        }
        return spreadsheetRegionMap;
      }
    }

    public DocumentFormat DocumentFormat { get => DocumentFormat.Xlsx; }
    /// <summary>
    /// Null when the property currently has no value.
    /// </summary>
    private SpreadSheetDataTableSet SpreadsheetDataTableSet { get => (SpreadSheetDataTableSet)PropertyValue; }

    private void InitSpreadsheetRegionMap()
    {
      var spreadsheetRegionMapPropertyAttribute = MemberInfo.FindAttribute<SpreadsheetRegionMapPropertyAttribute>();
      if (spreadsheetRegionMapPropertyAttribute is null)
      {
        spreadsheetRegionMap = SpreadsheetRegionMap.CreateDefaultMap();
        return;
      }

      // For a path member, the last segment's name is swapped for the attribute's property name,
      // so the map is looked up on the same nested object; for example, "Form.Data" with last
      // member "Data" and attribute name "DataMap" becomes "Form.DataMap".
      string temp = null;
      if (MemberInfo is MemberPathInfo memberPathInfo)
        temp = memberPathInfo.LastMember.Name;
      else
        temp = MemberInfo.Name;

      string regionMapPropertyFullName = MemberInfo.Name.Replace(temp, spreadsheetRegionMapPropertyAttribute.PropertyName);
      var regionMapProperty = MemberInfo.Owner.FindMember(regionMapPropertyFullName);
      if (regionMapProperty is null)
        throw new InvalidOperationException($"Třída {MemberInfo.Owner.Name} neobsahuje vlastnost s názvem {spreadsheetRegionMapPropertyAttribute.PropertyName} " +
          $"s definicí mapování vlastnosti {MemberInfo.Name} na region(y) spreadsheetu.");
      // The map is read from the view's current object and kept for later accesses.
      spreadsheetRegionMap = (SpreadsheetRegionMap)regionMapProperty.GetValue(View.CurrentObject);
    }

    protected override object CreateControlCore()
    {
      return new XafSpreadsheetControl();
    }

    protected override void OnControlCreated()
    {
      base.OnControlCreated();

      // These three subscriptions are removed in Dispose.
      XafSpreadsheetControl.SpreadSheetControl.CellValueChanged += SpreadSheetControl_CellValueChanged;
      View.ObjectSpace.Committing += ObjectSpace_Committing;
      View.ObjectSpace.Committed += ObjectSpace_Committed;

      // Flags are reset so that only edits made after the control appears count as modified lines.
      SpreadsheetDataTableSet.ClearModifiedLines();
    }

    void ObjectSpace_Committed(object sender, EventArgs e)
    {
      // After a successful commit, the saved rows no longer count as modified.
      SpreadsheetDataTableSet.ClearModifiedLines();
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);

      if (Control is not null && XafSpreadsheetControl.SpreadSheetControl is not null)
        XafSpreadsheetControl.SpreadSheetControl.CellValueChanged -= SpreadSheetControl_CellValueChanged;
      if (View is not null && View.ObjectSpace is not null)
      {
        View.ObjectSpace.Committing -= ObjectSpace_Committing;
        View.ObjectSpace.Committed -= ObjectSpace_Committed;
      }
    }

    void SpreadSheetControl_CellValueChanged(object sender, SpreadsheetCellEventArgs e)
    {
      OnControlValueChanged();

      // For a path, the member just before the last one is evaluated on the current object and
      // that value is marked modified, so the object holding the table set gets saved; a direct
      // member marks the current object itself.
      var relationalPathToObjectForm = MemberInfo.GetPath();
      if (relationalPathToObjectForm.Count > 1)
      {
        var att = relationalPathToObjectForm[relationalPathToObjectForm.Count - 2].GetValue(CurrentObject);
        View.ObjectSpace.SetModified(att);
      }
      else if (relationalPathToObjectForm.Count == 1)
      {
        View.ObjectSpace.SetModified(CurrentObject);
      }
      else
      {
        throw new InvalidOperationException("Invalid MemberInfo path for member " + MemberInfo.Name);
      }

      // The sheet row is turned into a row inside each matching region, counted from its first
      // data row; for example, TopDataRowIndex 3 and an edit in row 7 mark internal row 4.
      // Overlapping regions are each marked.
      int worksheetIndex = GetWorksheetIndexByName(e.SheetName);
      foreach (var region in FindSpreadsheetRegions(e.RowIndex, e.ColumnIndex, worksheetIndex).ToArray())
      {
        var internalRowIndex = e.RowIndex - region.TopDataRowIndex;
        SpreadsheetDataTableSet.MarkAsModified(region.DataTableIndex, internalRowIndex);
      }

      // Points the set at the control's live document, so the set holds the edited workbook.
      SpreadsheetDataTableSet.WorkBook = XafSpreadsheetControl.SpreadSheetControl.Document;
    }

    /// <summary>
    /// A region matches when it is on the same worksheet, the column lies between its left column
    /// and a right column derived from its DataTable, and the row is at or below TopRowIndex; rows
    /// have no lower bound.
    /// </summary>
    private IEnumerable<SpreadSheetRegion> FindSpreadsheetRegions(int rowIndex, int columnIndex, int worksheetIndex)
    {
      SpreadsheetRegionMap.ValidateRegions();
      return SpreadsheetRegionMap.SpreadsheetRegions.Where(i => i.WorksheetIndex == worksheetIndex
        && columnIndex >= i.LeftColumnIndex
        && columnIndex <= i.GetRightColumnIndex(SpreadsheetDataTableSet.DataTables[i.DataTableIndex])
        && rowIndex >= i.TopRowIndex);
    }

    /// <summary>
    /// Sheet names must match exactly; an uninitialised control chain or an unknown name throws.
    /// </summary>
    private int GetWorksheetIndexByName(string sheetName)
    {
      if (XafSpreadsheetControl is null)
        throw new InvalidOperationException($@"Ovládací prvek {nameof(XafSpreadsheetControl)} ještě není inicializovaný.");
      if (XafSpreadsheetControl.SpreadSheetControl is null)
        throw new InvalidOperationException($@"Ovládací prvek {nameof(SpreadsheetControl)} ještě není inicializovaný.");
      if (XafSpreadsheetControl.SpreadSheetControl.Document is null)
        throw new InvalidOperationException($@"Dokument ovládacího prveku {nameof(SpreadsheetControl)} ještě není inicializovaný.");
      var worksheet = XafSpreadsheetControl.SpreadSheetControl.Document.Worksheets.FirstOrDefault(i => i.Name == sheetName);
      if (worksheet is null)
        throw new InvalidOperationException($"Wokrsheet s názvem {sheetName} nebyl v dokumentu {nameof(SpreadsheetControl)} nalezen.");
      return worksheet.Index;
    }

    /// <summary>
    /// Cell data is exported into the DataTables just before the save, so the committed object
    /// carries the current cell values.
    /// </summary>
    void ObjectSpace_Committing(object sender, CancelEventArgs e)
    {
      WriteValueCore();
    }

    /// <summary>
    /// The editor changes the contents of the set and never assigns the property, so the member
    /// needs no setter.
    /// </summary>
    protected override bool IsMemberSetterRequired()
    {
      return false;
    }

    private void UpdateControlEnabledStatus(SpreadsheetRegionMap spreadsheetRegionMap)
    {
      if (XafSpreadsheetControl is null)
        throw new InvalidOperationException($@"{nameof(XafSpreadsheetControl)} zatím není inicializován.");
      // The control is disabled when either the map or the table set is missing.
      XafSpreadsheetControl.Enabled = spreadsheetRegionMap is not null && SpreadsheetDataTableSet is not null;
    }

    /// <summary>
    /// The order matters: the stored workbook is copied into the control as Xlsx bytes, the table
    /// data is imported over it, and only then is the set pointed at the control's document, so
    /// later edits and exports work on the same workbook.
    /// </summary>
    protected override void ReadValueCore()
    {
      base.ReadValueCore();
      XafSpreadsheetControl.SpreadSheetControl.Document.LoadDocument(SpreadsheetDataTableSet.WorkBook.SaveDocument(DocumentFormat));

      ImportDataToSpreadsheetFromPropertyValue();
      UpdateControlEnabledStatus(SpreadsheetRegionMap);

      SpreadsheetDataTableSet.WorkBook = XafSpreadsheetControl.SpreadSheetControl.Document;
    }

    private void ImportDataToSpreadsheetFromEmbeddedResources()
    {
    }

    private void ImportDataToSpreadsheetFromPropertyValue()
    {
      // With no map or no set, nothing is imported.
      if (SpreadsheetRegionMap is null || SpreadsheetDataTableSet is null)
        return;

      foreach (var mapping in SpreadsheetRegionMap.SpreadsheetRegions)
      {
        DataTable dataTable = SpreadsheetDataTableSet.DataTables[mapping.DataTableIndex];
        var targetWorsheet = XafSpreadsheetControl.SpreadSheetControl.Document.Worksheets.ElementAt(mapping.WorksheetIndex);
        // Each table is written at its region's top-left cell, with column headers only when the
        // region includes them.
        targetWorsheet.Import(dataTable, mapping.ColumnHeadersAreIncludedInRegion, mapping.TopRowIndex, mapping.LeftColumnIndex);
      }
    }

    /// <summary>
    /// Runs only when the set reports changes. For each region, the DataTable is emptied and
    /// refilled from the range that starts at the first data row, with empty rows skipped.
    /// </summary>
    protected override void WriteValueCore()
    {
      if (SpreadsheetDataTableSet.IsModified)
      {
        foreach (var mapping in SpreadsheetRegionMap.SpreadsheetRegions)
        {
          Worksheet targetWorksheet = XafSpreadsheetControl.SpreadSheetControl.Document.Worksheets.ElementAt(mapping.WorksheetIndex);
          DataTable dataTable = SpreadsheetDataTableSet.DataTables[mapping.DataTableIndex];
          dataTable.Rows.Clear();
          // The log is cleared per region, so each message box lists only that region's failed
          // cells.
          CellValueConversionErrorLog.Clear();
          CellRange rangeToExport = targetWorksheet.Range.FromLTRB(mapping.LeftColumnIndex, mapping.TopDataRowIndex, mapping.GetRightColumnIndex(dataTable), mapping.GetBottomColumnIndex(targetWorksheet));
          var exporter = targetWorksheet.CreateDataTableExporter(rangeToExport, dataTable, false);
          exporter.CellValueConversionError += Exporter_CellValueConversionError;
          exporter.Options.SkipEmptyRows = true;
          exporter.Export();

          if (CellValueConversionErrorLog.Length > 0)
            XtraMessageBox.Show($"V excelovském dokumentu se nachází tyto chyby, které nebyly importovány:{Environment.NewLine}{CellValueConversionErrorLog.ToString()}");
        }
      }
    }

    /// <summary>
    /// A failed cell is logged with a 1-based row padded to three characters and a 1-based column;
    /// for example, RowIndex 4 and ColumnIndex 2 are logged as row "  5", column 3. The record is
    /// then skipped, the cell is cleared and the table value becomes DBNull.
    /// </summary>
    private void Exporter_CellValueConversionError(object sender, CellValueConversionErrorEventArgs e)
    {
      if (e.ConversionResult != ConversionResult.Success)
      {
        CellValueConversionErrorLog.AppendFormat("[řádek {0}, sloupec {1}]  Neplatná hodnota '{2}'{3}",
          (e.Cell.RowIndex + 1).ToString().PadLeft(3, ' '),
          e.Cell.ColumnIndex + 1,
          e.CellValue,
          Environment.NewLine);
        e.Action = DataTableExporterAction.SkipRecord;
        e.Cell.Value = null;
        e.DataTableValue = DBNull.Value;
      }
    }
  }
}
