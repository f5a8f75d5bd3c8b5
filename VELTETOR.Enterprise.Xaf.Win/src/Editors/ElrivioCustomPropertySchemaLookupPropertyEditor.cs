using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.CustomProperties;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Editors.Lookup;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Windows.Forms;

namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
    [PropertyEditor(typeof(CustomPropertySchema), true)]
    public class ElrivioCustomPropertySchemaLookupPropertyEditor : ElrivioLookupPropertyEditor
    {
        private EditorButton? CreateObjectButton { get; set; }
        public ElrivioCustomPropertySchemaLookupPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model)
        {
        }

        /// <summary>
        /// Creates the editor buttons and inserts the create button as the first one.
        /// </summary>
        /// <param name="lookupEdit"></param>
        protected override void CreateEditorButtons(ElrivioLookupEdit lookupEdit)
        {
            base.CreateEditorButtons(lookupEdit);
            CreateObjectButton = XafEditorButtonHelper.CreateAggregatedObjectButton();
            // Index 0 places the create button before the buttons added by the base editor.
            lookupEdit.Properties.Buttons.Insert(0, CreateObjectButton);
        }

        /// <summary>
        /// Sets the create button's enabled state and visibility. The button is available only when editing is allowed, no value is selected, the member options allow it and the user may create schemas.
        /// </summary>
        /// <param name="lookupEdit"></param>
        protected override void UpdateEditorButtonsAvailabilityCore(ElrivioLookupEdit lookupEdit)
        {
            if (CreateObjectButton != null)
            {
                var memberInfo = MemberInfo.ToElrivioMemberInfo();
                // The button is offered only while no schema is selected. The create option is
                // tied to the lookup options' AllowDelete flag, and it is on when the member has
                // no lookup options at all.
                CreateObjectButton.Enabled = AllowEdit &&
                    lookupEdit != null &&
                    ObjectSpace != null &&
                    lookupEdit.EditValue == null &&
                    !lookupEdit.ReadOnly &&
                    (memberInfo.LookupEditorOptionsAttribute == null || memberInfo.LookupEditorOptionsAttribute.AllowDelete) &&
                    PermissionHelper.HasCreatePermission(typeof(CustomPropertySchema));

                CreateObjectButton.Visible = CreateObjectButton.Enabled;
            }
        }

        /// <summary>
        /// Creates a new schema when the create button is clicked; other buttons are processed by the base editor.
        /// </summary>
        /// <param name="lookupEdit"></param>
        /// <param name="button"></param>
        /// <param name="buttonTag"></param>
        protected override void ProcessEditorButtonClick(ElrivioLookupEdit lookupEdit, EditorButton button, string buttonTag)
        {
            // This tag has to match the tag on the button created by XafEditorButtonHelper; other
            // buttons go to the base handler.
            if (buttonTag == "CREATE_BUTTON")
            {
                XafEditorButtonHelper.CreateAggregatedObject(
                    this.ObjectSpace,
                    this.XafApplication,
                    this.MemberInfo.ToElrivioMemberInfo(),
                    lookupEdit,
                    this.CurrentObject);
                return;
            }
            base.ProcessEditorButtonClick(lookupEdit, button, buttonTag);
        }
    }
}
