/*
 * Provides a search lookup editor for choosing a business model type, backed by a list of TypeRow
 * wrappers. The edit value is the BusinessModelType object itself, while its Name is what the user
 * sees. Rows come either from ChangeTypeRows, which swaps in a caller's list, or from
 * LoadAllTypeRows, which fills the list with every model type from the cache.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Types
{
    public class RepositoryItemBusinessModelTypeLookUpEdit : RepositoryItemSearchLookUpEdit
    {
        public List<TypeRow> TypeRows { get; private set; }

        public RepositoryItemBusinessModelTypeLookUpEdit()
        {
            // TypeRows is still null at this point, so the editor has no rows until one of the
            // loading methods runs.
            DataSource = TypeRows;
            DisplayMember = "Name";
            ValueMember = "BusinessModelType";
            NullText = null;
            TextEditStyle = TextEditStyles.DisableTextEditor;
            ShowDropDown = ShowDropDown.SingleClick;
            EditValueChangedFiringMode = EditValueChangedFiringMode.Default;
            ImmediatePopup = true;
            ShowClearButton = false;

            // Columns are defined by hand: a fixed 40-pixel image column, a name column sorted
            // ascending, and a FullName column that gets a caption but no visible index.
            PopupView.OptionsBehavior.AutoPopulateColumns = false;
            GridColumn imageColumn = PopupView.Columns.AddField("Image");
            imageColumn.Caption = " ";
            imageColumn.MaxWidth = 40;
            imageColumn.MinWidth = 40;
            imageColumn.VisibleIndex = 0;

            GridColumn nameColumn = PopupView.Columns.AddField("Name");
            nameColumn.Caption = LocalizationResource.Name;
            nameColumn.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
            nameColumn.VisibleIndex = 1;
            var fullNameColumn = PopupView.Columns.AddField("FullName");
            fullNameColumn.Caption = LocalizationResource.FullName;
        }

        public override BaseEdit CreateEditor()
        {
            return new BusinessModelTypeLookupEdit();
        }

        protected override void RaiseBeforePopup(EventArgs e)
        {
            base.RaiseBeforePopup(e);
        }

        protected override void OnDataSourceChanged()
        {
            base.OnDataSourceChanged();
        }

        public void ChangeTypeRows(List<TypeRow> rows)
        {
            this.TypeRows = rows;
            this.DataSource = TypeRows;
        }

        /// <summary>
        /// Fills up the lookup with all bm-types
        /// should only be used, when all bm-types have to be provided for selection
        /// </summary>
        public void LoadAllTypeRows()
        {
            // After the first call, the existing list is cleared and refilled in place, so the
            // same instance stays bound as DataSource. Only the first call creates and binds a new
            // list.
            if (this.TypeRows == null)
            {
                this.TypeRows = new List<TypeRow>(300);
                this.DataSource = TypeRows;
            }
            else
            {
                this.TypeRows.Clear();
            }

            foreach (var bmType in XpoCache.GetAllModelTypes())
            {
                TypeRows.Add(new TypeRow(bmType));
            }
        }
    }

    /// <summary>
    /// Wraps a BusinessModelType for the popup grid. Image, Name and FullName are read from the
    /// type on every access, so they show whatever those members return at display time.
    /// </summary>
    public class TypeRow
    {
        public DevExpress.Utils.Svg.SvgImage Image { get { return this.BusinessModelType.Image; } }

        public string Name { get { return this.BusinessModelType.GetTranslation(); } }

        public string FullName { get { return this.BusinessModelType.GetFullName(); } }

        public BusinessModelType BusinessModelType { get; }

        public TypeRow(BusinessModelType bmType)
        {
            this.BusinessModelType = bmType;
        }
    }
}
