/*
 * Repository item that adds a glyph button tagged with CURRENT_DATETIME_BUTTON_ID to every editor
 * it configures. It also registers ElrivioDateTimeEdit with the DevExpress editor registry under
 * EditorName. Registration runs from the static constructor, so it happens before the type is
 * first used. It is skipped when the name is already registered.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Editors.DateAndTime;

using DevExpress.Accessibility;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.ViewInfo;
using VELTETOR.Enterprise.Xaf.Win.Editors.DateAndTime;
using VELTETOR.Enterprise.Xaf.Win.Localization;

public class ElrivioRepositoryItemDateTimeEdit : DevExpress.ExpressApp.Win.Editors.RepositoryItemDateTimeEdit
{
    /// <summary>
    /// ElrivioDateTimeEdit compares the pressed button's Tag with this value; if the two differ,
    /// pressing the button does nothing.
    /// </summary>
    public const string CURRENT_DATETIME_BUTTON_ID = "CurrentDateTimeButtonId";

    /// <summary>
    /// Must match the EditorTypeName of ElrivioDateTimeEdit, or the registration points at a different
    /// editor.
    /// </summary>
    internal const string EditorName = nameof(ElrivioDateTimeEdit);

    public override string EditorTypeName => EditorName;

    public ElrivioRepositoryItemDateTimeEdit()
        : base()
    {
        var editorButton = new EditorButton(ButtonPredefines.Glyph)
        {
            Caption = "ActualTime",
            ToolTip = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Editors_DateTimePropertyEditor_SetupRepositoryItem_ActualTimeDateTimePropertyEditorToolTip,
            Tag = CURRENT_DATETIME_BUTTON_ID
        };
        this.Buttons.Add(editorButton);
    }

    public override BaseEdit CreateEditor()
    {
        return base.CreateEditor();
    }

    internal static void Register()
    {
        const Boolean
            allowKeyboardSelection = true;

        // Keeps repeated calls from adding a second entry for the same name.
        if (!EditorRegistrationInfo.Default.Editors.Contains(EditorName))
        {
            // Pairs the editor, this repository item, the DateEditViewInfo view info and a
            // button-edit painter under one name.
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(EditorName, typeof(ElrivioDateTimeEdit), typeof(ElrivioRepositoryItemDateTimeEdit), typeof(DateEditViewInfo), new ButtonEditPainter(), allowKeyboardSelection, EditImageIndexes.ValueEditorDateTime, typeof(PopupEditAccessible)));
        }
    }

    static ElrivioRepositoryItemDateTimeEdit()
    {
        ElrivioRepositoryItemDateTimeEdit.Register();
    }
}
