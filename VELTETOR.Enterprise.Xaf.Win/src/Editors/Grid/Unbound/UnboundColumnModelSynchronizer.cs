/*
 * Keeps model-defined unbound (expression) grid columns and the grid view in step. ApplyModel
 * creates or updates one read-only, non-groupable column with an italic header for each model
 * entry with a non-negative Index. It then rebuilds visible indexes so unbound columns sit at
 * their model positions and the other visible columns fill the remaining slots in their previous
 * order. SynchronizeModel works the other way: it removes model entries whose column is no longer
 * visible and copies width, sorting, grouping, format and position back. Both do nothing unless
 * the model is an IElrivioModelListViewWin with unbound columns and the editor has a grid view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Unbound
{
    public class UnboundColumnModelSynchronizer : IModelSynchronizable
    {
        /// <summary>
        /// Prefixed to each model Id to form the column's FieldName. SynchronizeModel looks columns
        /// up by the same composed name, so both methods depend on it.
        /// </summary>
        private const string UNBOUND_PREFIX = "Unbound_";

        public IModelListView Model { get; }
        public ElrivioGridListEditor ListEditor { get; }

        public UnboundColumnModelSynchronizer(IModelListView model, ElrivioGridListEditor listEditor)
        {
            Model = model;
            ListEditor = listEditor;
        }

        public void ApplyModel()
        {
            if (Model is not IElrivioModelListViewWin modelListViewWin)
                return;

            // A null collection and an empty one both return early.
            if (modelListViewWin.UnboundColumns is not { Count: > 0 })
                return;

            var gridView = ListEditor.ElrivioGridView;
            if (gridView is null)
                return;

            //dat tong so cot loi tu visibleIndex tuong ung voi viTriCot
            //VD:
            //DateVisvavProofBase		
            //3	NumberingResultShow
            //4	Projs
            //5	Projs2
            //cot loi
            //6	GridControl
            //7	BtnRefreshProgress
            //co 3 cot column DateVisvavProofBase tuong ung viTricot 0,1,2 -->tong so cot loi =3
            var claimedIndexes = new HashSet<int>(modelListViewWin.UnboundColumns.Count);
            // Collects the visible positions reserved by unbound columns. A null or negative Index
            // fails the >= 0 test and is skipped, and repeated Index values share one slot.
            foreach (var unboundColumn in modelListViewWin.UnboundColumns.Where(x => x.Index >= 0))
            {
                claimedIndexes.Add(unboundColumn.Index!.Value); //dem tong so cot loi
            }

            var columnWrappers = ListEditor.Columns;
            // Maps each final visible index to its column. The final loop writes these keys back
            // as VisibleIndex.
            var mapVisibIndex_GridColumn = new Dictionary<int, GridColumn>(modelListViewWin.UnboundColumns.Count + columnWrappers.Count);

            //canh lech visibIndex khi co cot loi
            //VD: 
            //cot loi
            //DateVisvavProofBase		
            //3	NumberingResultShow
            //4	Projs
            //5	Projs2
            //cot loi
            //6	GridControl
            //7	BtnRefreshProgress
            //         lechVisibleIndex=3 voi  4 cot base
            //
            //DateVisvavProofBase		
            //0	NumberingResultShow
            //1	Projs
            //2	Projs2
            //cot loi
            //3	GridControl
            //4 BtnRefreshProgress
            //         lechVisibleIndex=0 voi 4 cot base
            var lechVisibleIndex = 0;
            // Falls back to all columns when nothing is visible yet. The filter below still keeps
            // only columns with VisibleIndex >= 0.
            var visibleColumnBases = gridView.VisibleColumns.Count > 0 ? gridView.VisibleColumns
                                                                       : gridView.Columns;

            // Places existing columns in their current order with a shift that grows whenever the
            // target slot is reserved. Example: with unbound columns at 0, 1 and 2 and columns at
            // 0 to 3, slot 0 is taken, the shift becomes 3, and the columns land at 3, 4, 5 and 6.
            // With one unbound column at 1 and columns at 0 to 2, they land at 0, 2 and 3.
            foreach (var gridColumn in visibleColumnBases.Where(x => x.VisibleIndex >= 0).OrderBy(x => x.VisibleIndex))
            {
                var visibleIndex = gridColumn.VisibleIndex + lechVisibleIndex; //Cot bien thien
                // The shift is never reset, so each later column keeps the accumulated offset.
                while (claimedIndexes.Contains(visibleIndex))
                {
                    lechVisibleIndex++;
                    visibleIndex = gridColumn.VisibleIndex + lechVisibleIndex;
                }

                // When an earlier column already holds the key, this steps forward to the next
                // free key.
                while (mapVisibIndex_GridColumn.ContainsKey(visibleIndex))
                {
                    visibleIndex++;
                }

                mapVisibIndex_GridColumn[visibleIndex] = gridColumn;
            }

            foreach (var unboundColumn in modelListViewWin.UnboundColumns.Where(x => x.Index >= 0))
            {
                var fieldNameUnbound = UNBOUND_PREFIX + unboundColumn.Id;
                // An existing column is reused only when it is an XafUnboundGridColumn with the
                // composed field name. Index is non-null here because of the >= 0 filter.
                var unboundGridColumn = gridView.Columns[fieldNameUnbound] as XafUnboundGridColumn;

                // A new column is built from the model's caption, type, expression, position,
                // sort, group, width and format. String columns filter with Contains.
                if (unboundGridColumn is null)
                {
                    //Them cot loi vao
                    unboundGridColumn = new XafUnboundGridColumn
                    {
                        Caption = unboundColumn.Caption,
                        Name = unboundColumn.Caption,
                        FieldName = fieldNameUnbound,
                        UnboundDataType = ToSystemType(unboundColumn),
                        UnboundExpression = unboundColumn.Expression,

                        VisibleIndex = unboundColumn.Index!.Value,
                        SortIndex = unboundColumn.SortIndex,
                        SortOrder = unboundColumn.SortOrder,
                        GroupIndex = unboundColumn.GroupIndex,
                        Width = unboundColumn.Width,
                    };

                    //Thiet lap dinh dang, hien thi
                    unboundGridColumn.DisplayFormat.FormatString = unboundColumn.DisplayFormat;

                    //Thiet lap che do tim kiem AutoFilter voi column kieu du lieu kieu chuoi
                    if (unboundColumn.DataType == UnboundColumnDataType.String)
                        unboundGridColumn.OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;

                    // The column is added to the grid only after all of its settings are in place.
                    gridView.Columns.Add(unboundGridColumn);

                }
                else
                {
                    //Truong hop da co cot nay roi
                    if (unboundGridColumn.UnboundExpression != unboundColumn.Expression)
                        unboundGridColumn.UnboundExpression = unboundColumn.Expression;

                    // In this update branch each property is compared first, and only differing
                    // values are written.
                    var gridColumnDataType = ToSystemType(unboundColumn);
                    if (unboundGridColumn.UnboundDataType != gridColumnDataType)
                        unboundGridColumn.UnboundDataType = gridColumnDataType;

                    if (unboundGridColumn.VisibleIndex != unboundColumn.Index!.Value)
                        unboundGridColumn.VisibleIndex = unboundColumn.Index!.Value;

                    if (unboundGridColumn.Width != unboundColumn.Width)
                        unboundGridColumn.Width = unboundColumn.Width;

                    if (unboundGridColumn.SortOrder != unboundColumn.SortOrder)
                        unboundGridColumn.SortOrder = unboundColumn.SortOrder;

                    if (unboundGridColumn.SortIndex != unboundColumn.SortIndex)
                        unboundGridColumn.SortIndex = unboundColumn.SortIndex;

                    if (unboundGridColumn.GroupIndex != unboundColumn.GroupIndex)
                        unboundGridColumn.GroupIndex = unboundColumn.GroupIndex;

                    if (unboundGridColumn.DisplayFormat.FormatString != unboundColumn.DisplayFormat)
                        unboundGridColumn.DisplayFormat.FormatString = unboundColumn.DisplayFormat;

                    if (unboundGridColumn.UnboundExpression != unboundColumn.Expression)
                        unboundGridColumn.UnboundExpression = unboundColumn.Expression;

                    if (unboundColumn.DataType == UnboundColumnDataType.String && unboundGridColumn.OptionsFilter.AutoFilterCondition != AutoFilterCondition.Contains)
                        unboundGridColumn.OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;
                }

                // The name becomes the model Id for both new and reused columns, replacing the
                // caption-based name given at creation.
                if (unboundGridColumn.Name != unboundColumn.Id)
                    unboundGridColumn.Name = unboundColumn.Id;

                if (unboundGridColumn.Caption != unboundColumn.Caption)
                    unboundGridColumn.Caption = unboundColumn.Caption;

                //Thiet lap kieu dinh dang hien thi
                if (string.IsNullOrWhiteSpace(unboundGridColumn.DisplayFormat.FormatString))
                    unboundGridColumn.DisplayFormat.FormatType = FormatType.None;
                else
                    unboundGridColumn.DisplayFormat.FormatType = FormatType.Custom;

                //Thiet lap hien thi kieu khong group duoc, readonly
                unboundGridColumn.OptionsColumn.AllowGroup = DefaultBoolean.False;
                // The read-only, no-grouping and header settings are applied on every run, for new
                // and reused columns alike.
                unboundGridColumn.OptionsColumn.ReadOnly = true;

                // UseFont must be on for the italic FontStyleDelta to affect the header.
                unboundGridColumn.AppearanceHeader.FontStyleDelta = System.Drawing.FontStyle.Italic;
                unboundGridColumn.AppearanceHeader.Options.UseFont = true;

                //Thiet lap mac dinh kieu tim kiem la chua
                if (unboundGridColumn.UnboundDataType == typeof(string) && unboundGridColumn.OptionsFilter.AutoFilterCondition != AutoFilterCondition.Contains)
                    unboundGridColumn.OptionsFilter.AutoFilterCondition = AutoFilterCondition.Contains;

                // The unbound column takes its model position in the map, replacing any other
                // column that the collision step placed on that key.
                mapVisibIndex_GridColumn[unboundColumn.Index!.Value] = unboundGridColumn;
            }

            // All positions are written to the grid in one pass from the finished map.
            foreach (var item in mapVisibIndex_GridColumn)
                item.Value.VisibleIndex = item.Key;
        }

        public void SynchronizeModel()
        {
            // A null collection fails the > 0 test and is treated as empty.
            if (Model is not IElrivioModelListViewWin modelListViewWin || !(modelListViewWin.UnboundColumns?.Count > 0))
                return;

            var gridView = ListEditor.ElrivioGridView;
            if (gridView is null)
                return;

            // Only visible columns are indexed by FieldName. An unbound column that is hidden is
            // therefore not found and its model entry is removed.
            var visibleColumnLookup = new Dictionary<string, GridColumn>(gridView.VisibleColumns.Count);
            foreach (var column in gridView.VisibleColumns.OfType<GridColumn>())
                visibleColumnLookup[column.FieldName] = column;

            // The collection is copied first because Remove() inside the loop changes it.
            foreach (var unboundColumn in modelListViewWin.UnboundColumns.ToArray())
            {
                //Co bi xoa cot o desing thi xoa o model
                if (!visibleColumnLookup.TryGetValue(UNBOUND_PREFIX + unboundColumn.Id, out var itemColumnGrid) ||
                    itemColumnGrid.VisibleIndex < 0)
                {
                    // A column that is missing from the grid, or hidden, deletes its model entry.
                    unboundColumn.Remove();
                    continue;
                }

                // Copies the grid's current layout back into the model entry, which the next
                // ApplyModel reads.
                unboundColumn.Width = itemColumnGrid.Width;
                unboundColumn.SortOrder = itemColumnGrid.SortOrder;
                unboundColumn.SortIndex = itemColumnGrid.SortIndex;
                unboundColumn.GroupIndex = itemColumnGrid.GroupIndex;
                unboundColumn.DisplayFormat = itemColumnGrid.DisplayFormat.FormatString;
                // The visible index is stored as Index, the position that ApplyModel reserves on
                // the next run.
                unboundColumn.Index = itemColumnGrid.VisibleIndex;
            }
        }

        /// <summary>
        /// Maps the model's data type to a CLR type. Any value not listed throws the exception
        /// built by ElrivioNotSupportedException.Create.
        /// </summary>
        private static Type ToSystemType(IModelUnboundColumn column)
        {
            return column.DataType switch
            {
                UnboundColumnDataType.Integer => typeof(int),
                UnboundColumnDataType.Double => typeof(double),
                UnboundColumnDataType.String => typeof(string),
                UnboundColumnDataType.Decimal => typeof(decimal),
                UnboundColumnDataType.DateTime => typeof(DateTime),
                UnboundColumnDataType.Boolean => typeof(bool),
                _ => throw ElrivioNotSupportedException.Create(column.DataType),
            };
        }
    }
}
