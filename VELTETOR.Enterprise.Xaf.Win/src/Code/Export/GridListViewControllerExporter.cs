/*
 * Builds an OptimizedExportManager from the live state of a controller's grid list view and lets
 * it write an Excel file to a stream. CreateManager runs on every export, so the sheet name,
 * criteria, columns and loader always reflect the grid at that moment. The settings describe what
 * is exported, and the loader decides where rows come from: the database through the view's unit
 * of work, or the rows the grid already holds.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraGrid.Columns;
using VELTETOR.Enterprise.Xpo.Export;
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Export
{
    /// <summary>
    /// Exports the grid of a controller's list view to Excel through the optimized exporter: the
    /// visible columns in their order, grouped by the grid's group columns, filtered like the view.
    /// Server-mode views are read from the database, client-mode views from the grid's rows.
    /// </summary>
    public class GridListViewControllerExporter
    {
        private ViewController Controller { get; }

        public GridListViewControllerExporter(ViewController controller)
        {
            // A null controller fails at construction, while a wrong view or editor only fails
            // when an export is started.
            Controller = controller ?? throw new ArgumentNullException(nameof(controller));
        }

        public void ExportToXlsx(Stream stream)
        {
            CreateManager().ExportToXlsx(stream);
        }

        public void ExportToXls(Stream stream)
        {
            CreateManager().ExportToXls(stream);
        }

        private OptimizedExportManager CreateManager()
        {
            // Both checks run on each export, so switching the controller's view between exports
            // is picked up.
            var listView = Controller.View as ListView ?? throw new InvalidOperationException("The optimized export needs a list view.");
            var gridListEditor = listView.Editor as GridListEditor ?? throw new InvalidOperationException("The optimized export needs a grid list editor.");
            // The culture is the configured default when one is set, otherwise the current thread
            // culture. The criteria AND every collection source criterion with the grid's active
            // filter, so the export holds the rows the user sees.
            var settings = new OptimizedExportSettings(listView.ObjectTypeInfo.Type, OptimizedExportSettings.DefaultCulture ?? CultureInfo.CurrentCulture)
            {
                SheetName = listView.Caption,
                Criteria = CriteriaOperator.And(listView.CollectionSource.Criteria.Values.Append(gridListEditor.GridView.ActiveFilterCriteria).ToArray())?.ToString(),
            };

            foreach (GridColumn column in gridListEditor.GridView.Columns)
            {
                // The member type from type info is preferred; a field name with no matching
                // member falls back to the grid column's type.
                var columnType = listView.ObjectTypeInfo.FindMember(column.FieldName)?.MemberType ?? column.ColumnType;
                BaseExportColumn exportColumn;
                // Grouped columns export as group columns whether visible or not; columns that are
                // neither grouped nor visible are skipped.
                if (column.GroupIndex >= 0)
                {
                    exportColumn = new ExportGroupColumn(column.GetCaption(), column.FieldName, columnType, column.GroupIndex);
                }
                else if (column.VisibleIndex >= 0)
                {
                    exportColumn = new ExportColumn(column.GetCaption(), column.FieldName, columnType, column.VisibleIndex);
                }
                else
                {
                    continue;
                }
                exportColumn.UpdateSortOrderFromColumnSortOrder(column.SortOrder);
                // An empty format string leaves the export column's default format in place.
                if (!string.IsNullOrEmpty(column.DisplayFormat.FormatString))
                {
                    exportColumn.SetDisplayFormat(column.DisplayFormat.FormatString);
                }
                settings.AddColumn(exportColumn);
            }

            // Server mode reads from the database through the object space's unit of work; any
            // other mode reads the grid's own rows.
            IExportDataLoader loader = listView.CollectionSource.DataAccessMode == CollectionSourceDataAccessMode.Server
                ? new XPViewExportLoader(listView.ObjectSpace.ToElrivioObjectSpace().ElrivioUnitOfWork)
                : new GridControlClientExporterLoader(gridListEditor);
            return new OptimizedExportManager(settings, loader);
        }
    }
}
