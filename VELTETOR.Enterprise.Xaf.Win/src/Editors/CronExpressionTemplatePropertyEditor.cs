/*
 * Adds an "Open" button to a string property's button editor, letting the user pick a cron
 * expression template. A click, matched by the button's tag, asks
 * CronExpressionTemplateViewHandler.AskForTemplate for a template. The template's cron expression
 * is written into the control and back to the property. If the current object is an
 * ICronExpressionOwner, the template name is also copied into its CronDescription. The button is
 * created in CreateEditorButtons and is shown only while the editor can be edited.
 */
using System;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Win.Code.Cron;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;

namespace VELTETOR.Enterprise.Xaf.Win.Editors {

    [PropertyEditor(typeof(string), "ELRIVIO CronExpressionTemplatePropertyEditor", false)]
    public class CronExpressionTemplatePropertyEditor : BaseButtonPropertyEditor {

        #region Constants
        public const string OPEN_BUTTON_ID = "Show cron expressions from database";
        #endregion

        #region Properties
        public EditorButton OpenButton { get; private set; }
        #endregion

        public CronExpressionTemplatePropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }

        #region Protected
        protected override void CreateEditorButtons() {
            base.CreateEditorButtons();
            // The tag is what ProcessEditorButtonClick compares against to tell this button apart
            // from buttons the base class adds.
            OpenButton = new EditorButton(ButtonPredefines.Close) { Caption = "Open", ToolTip = null, Tag = OPEN_BUTTON_ID };
            ButtonEdit.Properties.Buttons.Add(OpenButton);
        }
        protected override void UpdateEditorButtonsAvailability() {
            base.UpdateEditorButtonsAvailability();
            // The null check covers availability updates that run before CreateEditorButtons has
            // assigned the button.
            if (OpenButton != null) {
                OpenButton.Enabled = AllowEdit && ButtonEdit != null && ObjectSpace != null && !ButtonEdit.ReadOnly;
                // Visibility follows the enabled state, so the button disappears rather than
                // greying out when editing is disallowed, the control is read-only or there is no
                // object space.
                OpenButton.Visible = OpenButton.Enabled;
            }
        }
        protected override void ProcessEditorButtonClick(EditorButton button, string buttonTag) {
            if (buttonTag == OPEN_BUTTON_ID) {
                ExecuteOpenButton();
            } else {
                // Any other tag goes to the base handling, so the base class's own buttons keep
                // working.
                base.ProcessEditorButtonClick(button, buttonTag);
            }
        }
        #endregion

        #region Private
        void ExecuteOpenButton() {
            CronExpressionTemplate template = CronExpressionTemplateViewHandler.AskForTemplate(ObjectSpace, Application);
            // A null template leaves the value and description untouched.
            if (template != null) {
                ButtonEdit.EditValue = template.CronExpression;
                // WriteValue pushes the new edit value into the bound property, which otherwise
                // would only change in the control.
                WriteValue();
                if (CurrentObject is ICronExpressionOwner cronExpressionOwner)
                    cronExpressionOwner.CronDescription = template.Name;
            }
        }
        #endregion

    }
}
