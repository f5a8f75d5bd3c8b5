using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Editors.Grid;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xaf.Win.Logic {
    /// <summary>
    /// ViewLogic for list views shown in a grid.
    /// <para>
    /// When the list editor uses client data access mode, the grid's filter is replaced
    /// with the result of GridFilterSubstitutor. The field names of string columns
    /// edited in the filter row are collected.
    /// </para>
    /// </summary>
    public class GridViewFullTextFilterWinViewLogic : ElrivioWinViewLogic {

        private HashSet<string> stringFieldNames = [];

        /// <summary>
        /// GridViewFullTextFilterWinViewLogic constructor.
        /// </summary>
        public GridViewFullTextFilterWinViewLogic() {
            // Limits this logic to list views, so detail views never activate it.
            ViewType = ViewType.ListView;
        }

        #region ViewLogic Members

        /// <inheritdoc />
        protected override void OnActivated() {
            base.OnActivated();
        }

        /// <inheritdoc />
        protected override void OnViewControlsCreated() {
            base.OnViewControlsCreated();
            if (IsListView(out ListView listView) &&
                listView.Editor is ElrivioGridListEditor elrivioGridListEditor &&
                elrivioGridListEditor.ElrivioGridView is not null) {
                // Handlers are attached only after the view controls exist, because the grid view
                // is not available before then.
                elrivioGridListEditor.ElrivioGridView.SubstituteFilter += GridView_SubstituteFilter;
                elrivioGridListEditor.ElrivioGridView.CustomRowCellEdit += GridView_CustomRowCellEdit;
            }
        }

        /// <inheritdoc />
        protected override void OnDeactivated() {
            base.OnDeactivated();
            if (IsListView(out ListView listView) &&
                listView.Editor is ElrivioGridListEditor elrivioGridListEditor &&
                elrivioGridListEditor.ElrivioGridView is not null) {
                // Detaches the same handlers under the same conditions they were attached, so a
                // view whose editor is not an ElrivioGridListEditor is left untouched.
                elrivioGridListEditor.ElrivioGridView.SubstituteFilter -= GridView_SubstituteFilter;
                elrivioGridListEditor.ElrivioGridView.CustomRowCellEdit -= GridView_CustomRowCellEdit;
            }
        }
        #endregion

        private void GridView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e) {
            // Only cells in the filter row of string-typed columns are recorded; editors for data
            // rows and other column types are ignored.
            if ((sender as GridView).IsFilterRow(e.RowHandle) && typeof(string).IsAssignableFrom(e.Column.ColumnType)) {
                // The set keeps each field name once, however often its filter cell is edited.
                stringFieldNames.Add(e.Column.FieldName);
            }
        }

        private void GridView_SubstituteFilter(object sender, DevExpress.Data.SubstituteFilterEventArgs e) {
            // Only client data access mode gets the substituted filter; in every other mode the
            // grid's filter passes through unchanged.
            if (sender is ElrivioGridView elrivioGridView &&
                elrivioGridView.ListEditor.Model.DataAccessMode == CollectionSourceDataAccessMode.Client) {
                e.Filter = GridFilter.GridFilterSubstitutor.Substitute(e.Filter);
            }
        }
    }
}
