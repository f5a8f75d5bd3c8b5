/*
 * Repository item for a search lookup over XafActionRow objects that shows each row's image and
 * name and returns its XafAction as the edit value. The constructor sets up binding and popup
 * columns, ChangeRows later supplies the rows, and CreateEditor pairs this item with
 * XafActionLookupEdit.
 */
using DevExpress.Utils.Svg;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Collections.Generic;
namespace VELTETOR.Enterprise.Xaf.Win.Editors.Actions
{
    public class RepositoryItemXafActionLookUpEdit : RepositoryItemSearchLookUpEdit
    {
        public List<XafActionRow> XafActionRows { get; private set; }

        public RepositoryItemXafActionLookUpEdit()
        {
            // XafActionRows is still null at this point, so the lookup has no rows until
            // ChangeRows is called.
            DataSource = XafActionRows;
            DisplayMember = nameof(XafActionRow.Name);
            ValueMember = nameof(XafActionRow.XafAction);
            NullText = null;
            TextEditStyle = TextEditStyles.HideTextEditor;
            ShowDropDown = ShowDropDown.SingleClick;
            EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Default;
            ImmediatePopup = true;
            ShowClearButton = false;
            // Column auto-population is off, so the popup grid gets only the columns added below.
            PopupView.OptionsBehavior.AutoPopulateColumns = false;

            var imageColumn = PopupView.Columns.AddField(nameof(XafActionRow.Image));
            imageColumn.Caption = " ";
            imageColumn.MaxWidth = 40;
            imageColumn.MinWidth = 40;
            imageColumn.VisibleIndex = 0;

            var nameColumn = PopupView.Columns.AddField(nameof(XafActionRow.Name));
            nameColumn.Caption = LocalizationResource.Name;
            nameColumn.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
            nameColumn.VisibleIndex = 1;

            var idColumn = PopupView.Columns.AddField(nameof(XafActionRow.Id));
            idColumn.Caption = "Id";
        }

        /// <summary>
        /// Returns the matching editor, whose Properties getter casts back to this type.
        /// </summary>
        public override BaseEdit CreateEditor()
        {
            return new XafActionLookupEdit();
        }

        protected override void RaiseBeforePopup(EventArgs e)
        {
            base.RaiseBeforePopup(e);
        }


        protected override void OnDataSourceChanged()
        {
            base.OnDataSourceChanged();
        }

        /// <summary>
        /// Replaces the list and rebinds DataSource to it; the list is kept by reference, so a
        /// caller that later changes it changes the rows held here.
        /// </summary>
        public void ChangeRows(List<XafActionRow> rows)
        {
            XafActionRows = rows;
            DataSource = XafActionRows;
        }

    }
}
