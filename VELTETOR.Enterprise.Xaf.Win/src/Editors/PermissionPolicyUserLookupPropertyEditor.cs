/*
 * Lookup editor for PermissionPolicyUser references that adds a CurrentUser button next to the
 * base lookup buttons. The button is shown only while the editor can be edited and the object
 * space reports a current user id. Clicking it loads that user from the database into the lookup,
 * and clicks on any other button go to the base editor.
 */
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Win.Editors.Lookup;
using VELTETOR.Enterprise.Xaf.Win.Localization;

namespace VELTETOR.Enterprise.Xaf.Win.Editors;

[PropertyEditor(typeof(PermissionPolicyUser), true)]
public class PermissionPolicyUserLookupPropertyEditor : ElrivioLookupPropertyEditor
{
    /// <summary>
    /// Marks the button in its Tag; ProcessEditorButtonClick compares against the same constant, so
    /// only the two uses have to match.
    /// </summary>
    private const string CURRENT_USER_BUTTON_ID = "CURRENT_PERSON_BUTTON";
    private EditorButton CurrentUserButton { get; set; }

    public PermissionPolicyUserLookupPropertyEditor(System.Type objectType, IModelMemberViewItem model) : base(objectType, model)
    {
    }

    protected override void CreateEditorButtons(ElrivioLookupEdit lookupEdit)
    {
        base.CreateEditorButtons(lookupEdit);
        CurrentUserButton = new EditorButton(ButtonPredefines.Glyph)
        {
            Caption = "CurrentUser",
            ToolTip = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Modules_General_Win_Editors_PermissionPolicyUserLookupPropertyEditor_SetupRepositoryItem_Set_Current_User_Logged,
            Tag = CURRENT_USER_BUTTON_ID
        };
        lookupEdit.Properties.Buttons.Add(CurrentUserButton);
    }

    protected override void UpdateEditorButtonsAvailabilityCore(ElrivioLookupEdit lookupEdit)
    {
        if (CurrentUserButton != null)
        {
            // Visible follows Enabled, so the button disappears when editing is not allowed, the
            // lookup is read-only, the object space is missing or no current user id exists.
            CurrentUserButton.Enabled = AllowEdit && lookupEdit != null && ObjectSpace != null && !lookupEdit.ReadOnly && ObjectSpace.GetCurrentUserId() != null;
            CurrentUserButton.Visible = CurrentUserButton.Enabled;
        }
    }

    protected override void ProcessEditorButtonClick(ElrivioLookupEdit lookupEdit, EditorButton button, string buttonTag)
    {
        if (buttonTag == CURRENT_USER_BUTTON_ID)
        {
            // The user is loaded through this object space's unit of work, and the early return
            // keeps the base editor from handling the same click.
            lookupEdit.EditValue = ElrivioSecuritySystemImpl.GetCurrentUserFromDatabase(ObjectSpace.ElrivioUnitOfWork, false);
            return;
        }

        base.ProcessEditorButtonClick(lookupEdit, button, buttonTag);
    }
}
