/*
 * Search lookup editor for actions that puts a clear button in front of the default button, opens
 * the popup when any other button is clicked and selects the search text whenever the popup opens.
 * Button clicks do nothing while ReadOnly is set.
 */
using DevExpress.Utils.Win;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Editors;
using VELTETOR.Enterprise.Xaf.Win.Code;
using System;
using System.Linq;
using System.Windows.Forms;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Actions
{
    public class XafActionLookupEdit : SearchLookUpEdit
    {
        new public RepositoryItemXafActionLookUpEdit Properties => (RepositoryItemXafActionLookUpEdit)base.Properties;
        public EditorButton ClearButton { get; private set; }

        public XafActionLookupEdit()
        {
            TabIndex = 0;
            Popup += LookupEdit_Popup;
            ButtonClick += LookupEdit_ButtonClick;
            ClearButton = XafEditorButtonHelper.CreateClearObjectButton();
            // Inserting at index 0 shifts the default button to index 1, so ActionButtonIndex is
            // moved there to keep it the action button.
            Properties.Buttons.Insert(0, ClearButton);
            Properties.ActionButtonIndex = 1;
        }

        private void LookupEdit_Popup(object sender, EventArgs e)
        {
            // Selecting all the search text means typing after reopening replaces the previous
            // search instead of appending to it.
            var popupForm = (sender as IPopupControl).PopupWindow as PopupSearchLookUpEditForm;
            SearchEditLookUpPopup popup = popupForm
                .Controls.OfType<SearchEditLookUpPopup>()
                .FirstOrDefault();
            popup.FindTextBox.SelectAll();
        }


        private void LookupEdit_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            if (e.Button == ClearButton)
            {
                if (!ReadOnly)
                {

                    Clear();
                    EditValue = null;
                    return;
                }
            }
            else
            if (!ReadOnly)
            {
                ShowPopup();
            }
        }

        /// <summary>
        /// Returning the custom item is what makes the cast in Properties valid.
        /// </summary>
        protected override RepositoryItem CreateRepositoryItemCore()
        {
            return new RepositoryItemXafActionLookUpEdit();
        }
    }
}
