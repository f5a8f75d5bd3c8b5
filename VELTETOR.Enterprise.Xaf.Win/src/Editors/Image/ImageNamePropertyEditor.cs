/*
 * Edits a string member that holds an image name. The text box is hidden, so the value changes
 * only through two buttons. Open shows SelectImageForm modally and, when it reports a saved
 * selection, stores that selection's ImageName; Clear stores null. Each change is pushed to the
 * bound object with WriteValue, and each of the two buttons is shown only while it is enabled.
 */
using DevExpress.Persistent.Base;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Win.Editors.Image.Controls;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;
using DevExpress.ExpressApp.Editors;
using VELTETOR.Enterprise.Xaf.Win.Code;
using System;
using System.Diagnostics.CodeAnalysis;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Image
{
    /// <summary>
    /// Registered for string members under its alias and not as the default editor, so it is used
    /// only where the model names it.
    /// </summary>
    [DevExpress.ExpressApp.Editors.PropertyEditorAttribute(typeof(string), "ELRIVIO ImageNamePropertyEditor", false)]
    public class ImageNamePropertyEditor : BaseButtonPropertyEditor
    {
        protected DevExpress.XtraEditors.Controls.EditorButton? OpenObjectButton { get; set; }
        protected DevExpress.XtraEditors.Controls.EditorButton? ClearObjectButton { get; set; }
        public ImageNamePropertyEditor(Type objectType, DevExpress.ExpressApp.Model.IModelMemberViewItem model)
            : base(objectType, model)
        {
        }
        protected override void SetupRepositoryItem(DevExpress.XtraEditors.Repository.RepositoryItem item)
        {
            base.SetupRepositoryItem(item);
            if (item is RepositoryItemButtonEdit buttonRepositoryItem)
            {
                buttonRepositoryItem.ContextImageOptions.AssignSmallImage(@"Form_ImageSelector");
                // HideTextEditor keeps the name from being typed by hand.
                buttonRepositoryItem.TextEditStyle = TextEditStyles.HideTextEditor;
            }
        }
        protected override void CreateEditorButtons()
        {
            base.CreateEditorButtons();
            OpenObjectButton = XafEditorButtonHelper.CreateOpenObjectButton();
            ClearObjectButton = XafEditorButtonHelper.CreateClearObjectButton();
            // Clear is added before Open, so it comes first among the buttons.
            ButtonEdit.Properties.Buttons.Add(ClearObjectButton);
            ButtonEdit.Properties.Buttons.Add(OpenObjectButton);
        }
        protected override void ProcessEditorButtonClick(DevExpress.XtraEditors.Controls.EditorButton button, string buttonTag)
        {
            base.ProcessEditorButtonClick(button, buttonTag);
            // The tags compared here must match those carried by the buttons made by
            // XafEditorButtonHelper.
            if (buttonTag == "OPEN_BUTTON")
            {

                var frm = new SelectImageForm();
                frm.Text = LocalizationResource.Images;
                frm.LookAndFeel.Assign(ButtonEdit.LookAndFeel);
                frm.ShowDialog(ButtonEdit.FindForm());
                // A cancelled dialog, or one with no selection, leaves the value untouched.
                if (frm.IsSaved && frm.SelectedObject != null)
                {
                    ButtonEdit.EditValue = frm.SelectedObject.ImageName;
                    WriteValue();
                }
            }
            else if (buttonTag == "CLEAR_BUTTON")
            {
                ButtonEdit.EditValue = null;
                WriteValue();
            }
        }
        protected override void UpdateEditorButtonsAvailability()
        {
            base.UpdateEditorButtonsAvailability();
            if (ButtonEdit != null && ButtonEdit.IsDesignMode)
            {
                // In design mode the buttons keep their current state.
                return;
            }
            if (OpenObjectButton != null)
            {
                // Open needs an object space, a current object and an editor that is enabled and
                // not read-only.
                OpenObjectButton.Enabled = ObjectSpace != null && ButtonEdit != null && !ButtonEdit.IsDesignMode && CurrentObject != null && !ButtonEdit.ReadOnly && ButtonEdit.Enabled;
                // Visible follows Enabled, so a button that cannot be used is hidden rather than
                // greyed out.
                OpenObjectButton.Visible = OpenObjectButton.Enabled;
            }
            if (ClearObjectButton != null)
            {
                ClearObjectButton.Enabled = XafEditorButtonHelper.IsClearObjectButtonEnabled(ButtonEdit, ElrivioMemberInfo, AllowEdit);
                ClearObjectButton.Visible = ClearObjectButton.Enabled;
            }
        }
    }
}
