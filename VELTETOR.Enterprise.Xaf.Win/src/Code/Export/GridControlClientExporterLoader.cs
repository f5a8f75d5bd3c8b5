/*
 * Feeds an export from the rows the WinForms grid view already holds, reading each value through
 * the XAF type info of the list view's class. LoadRootGroups walks the view's data rows in display
 * order and builds the group tree through ExportDataGroupRow.CreateGroupsIfNotExists, recording
 * how many consecutive rows fall into each group. LoadRows lazily yields one ExportDataRow per
 * data row, whose delegates read group and column values on demand. LoadRowCount returns the
 * view's RowCount as is, without the IsDataRow filter the other two methods apply.
 */
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraGrid.Views.Base;
using VELTETOR.Enterprise.Xpo.Export;
using System.Collections.Generic;
using DevExpress.XtraGrid.Columns;
using DevExpress.ExpressApp.DC;


namespace VELTETOR.Enterprise.Xaf.Win.Code.Export
{
    public class GridControlClientExporterLoader : IExportDataLoader
    {
        private GridListEditor GridListEditor { get; }
        public bool IsServerMode => false;
        public GridControlClientExporterLoader(GridListEditor gridListEidor)
        {
            GridListEditor = gridListEidor;
        }

        public IEnumerable<ExportDataGroupRow> LoadRootGroups(OptimizedExportSettings settings)
        {
            // Member lookups are resolved once per call, keyed by field name, so each row only
            // does a dictionary hit; a repeated field name just overwrites the same entry.
            var groupMembers = new Dictionary<string, IMemberInfo>();
            foreach (var column in settings.GroupColumns)
            {
                groupMembers[column.FieldName] = GridListEditor.Model.ModelClass.TypeInfo.FindMember(column.FieldName);
            }
            var rootGroups = new Dictionary<string, ExportDataGroupRow>();
            ExportDataGroupRow? previousGroupRow = null;
            int groupRowsCount = 0;
            // The lambdas capture this one variable rather than a per-row copy, so they return the
            // values of whatever row it holds when they are called.
            object? gridRow = null;
            for (int i = 0; i < GridListEditor.GridView.RowCount; i++)
            {
                if (GridListEditor.GridView.IsDataRow(i))
                {
                    gridRow = GridListEditor.GridView.GetRow(i);
                    var dataRow = new ExportDataRow(settings,
                        getGroupValueDelegate: (string fieldName) => groupMembers[fieldName].GetValue(gridRow));
                    var groupRootRow = ExportDataGroupRow.CreateGroupsIfNotExists(rootGroups, settings, dataRow);

                    // A run ends when the group changes by identification value or by parent. For
                    // groups A, A, B: row 1 has no previous, so the count becomes 1; row 2
                    // matches, so 2; row 3 differs, so A is given 2 and the count restarts at 1.
                    if (previousGroupRow != null && (previousGroupRow.IdentificationValue != groupRootRow.IdentificationValue
                        || previousGroupRow.Parent != groupRootRow.Parent))
                    {
                        previousGroupRow.SetRowCount(groupRowsCount, true);
                        groupRowsCount = 1;
                    }
                    else
                    {
                        groupRowsCount++;
                    }
                    previousGroupRow = groupRootRow;
                }

            }
            // The last run ends with the rows, so its count is stored here.
            previousGroupRow?.SetRowCount(groupRowsCount, true);
            return rootGroups.Values;
        }

        /// <summary>
        /// Each yielded row's delegates read the shared gridRow variable, so values must be taken
        /// before the enumeration moves to the next row.
        /// </summary>
        public IEnumerable<ExportDataRow> LoadRows(OptimizedExportSettings settings)
        {
            var rowMembers = new Dictionary<string, IMemberInfo>();
            foreach (var column in settings.Columns)
            {
                rowMembers[column.FieldName] = GridListEditor.Model.ModelClass.TypeInfo.FindMember(column.FieldName);
            }
            var groupMembers = new Dictionary<string, IMemberInfo>();
            foreach (var column in settings.GroupColumns)
            {
                groupMembers[column.FieldName] = GridListEditor.Model.ModelClass.TypeInfo.FindMember(column.FieldName);
            }
            object? gridRow = null;
            for (int i = 0; i < GridListEditor.GridView.RowCount; i++)
            {
                if (GridListEditor.GridView.IsDataRow(i))
                {
                    gridRow = GridListEditor.GridView.GetRow(i);
                    yield return new ExportDataRow(settings, 
                        getGroupValueDelegate: (string fieldName) => groupMembers[fieldName].GetValue(gridRow),
                        getRowValueDelegate: (string fieldName) => rowMembers[fieldName].GetValue(gridRow));
                }
            }
        }

        public int LoadRowCount(OptimizedExportSettings settings)
        {
            return GridListEditor.GridView.RowCount;
        }
    }
}
