/*
 * A search lookup editor with a clear button placed before its default button. Button clicks are
 * routed by button: the clear button empties the value, and any other button opens the popup.
 * Neither does anything while the editor is read-only. Opening the popup selects the find text so
 * that typing replaces it.
 */
#region Imports

using System;
using System.Linq;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Editors;
using VELTETOR.Enterprise.Xaf.Win.Code;

#endregion

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Types
{
    public class BusinessModelTypeLookupEdit : SearchLookUpEdit
    {
        /// <summary>
        /// The cast holds because CreateRepositoryItemCore supplies this repository item type.
        /// </summary>
        public new RepositoryItemBusinessModelTypeLookUpEdit Properties
        {
            get { return (RepositoryItemBusinessModelTypeLookUpEdit) base.Properties; }
        }

        public EditorButton ClearButton { get; private set; }

        public BusinessModelTypeLookupEdit()
        {
            this.TabIndex = 0;

            this.Popup += LookupEdit_Popup;
            this.ButtonClick += LookupEdit_ButtonClick;

            ClearButton = XafEditorButtonHelper.CreateClearObjectButton();
            // Inserting at index 0 pushes the default button to index 1, so ActionButtonIndex is
            // set to 1 to keep it as the action button.
            Properties.Buttons.Insert(0, ClearButton);
            Properties.ActionButtonIndex = 1;
        }

        private void LookupEdit_Popup(object sender, EventArgs e)
        {
            var p = sender as DevExpress.Utils.Win.IPopupControl;
            var popupWindow = p.PopupWindow as DevExpress.XtraEditors.Popup.PopupSearchLookUpEditForm;
            var popup =
                popupWindow.Controls.OfType<SearchEditLookUpPopup>().FirstOrDefault();

            popup.FindTextBox.SelectAll();
        }

        private void LookupEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            if (e.Button == ClearButton)
            {
                if (!ReadOnly)
                {
                    this.Clear();
                    // EditValue is set to null explicitly after Clear, so the bound value is
                    // emptied as well as the text.
                    EditValue = null;
                }
            }
            else
            {
                if (!ReadOnly)
                {
                    this.ShowPopup();
                }
            }
        }

        protected override RepositoryItem CreateRepositoryItemCore()
        {
            return new RepositoryItemBusinessModelTypeLookUpEdit();
        }
    }
}
