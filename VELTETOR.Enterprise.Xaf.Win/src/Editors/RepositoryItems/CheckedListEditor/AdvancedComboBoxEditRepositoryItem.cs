/*
 * Checked combo box repository item that registers itself in the DevExpress editor registry under
 * its own editor name the first time the type is used. It raises EditorCreated with each editor it
 * creates, so callers can hook into that editor.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

using System;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.RepositoryItems.CheckedListEditor;

[UserRepositoryItem("Register")]
public class AdvancedComboBoxEditRepositoryItem : RepositoryItemCheckedComboBoxEdit
{
    public event EventHandler<EventArgs> EditorCreated;

    void OnEditorCreated(BaseEdit editor, EventArgs args)
    {
        if (EditorCreated != null)
            EditorCreated(editor, args);
    }

    public override string EditorTypeName => EditorName;

    public const string EditorName = "AdvancedCheckedComboBoxEditRepositoryItem";
    static AdvancedComboBoxEditRepositoryItem() { Register(); }

    public static void Register()
    {
        // The name check stops repeated Register calls from adding a second entry.
        if (!EditorRegistrationInfo.Default.Editors.Contains(EditorName))
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(
                EditorName, typeof(AdvancedCheckedComboBoxEdit),
                typeof(AdvancedComboBoxEditRepositoryItem),
                typeof(PopupContainerEditViewInfo),
                new ButtonEditPainter(), true,
                (EditImageIndexes)4, typeof(DevExpress.Accessibility.PopupEditAccessible)));
    }

    public AdvancedComboBoxEditRepositoryItem() : base() { }

    public override BaseEdit CreateEditor()
    {
        // The new editor is the event's sender, and the event is raised before the editor is
        // returned.
        BaseEdit editor = base.CreateEditor();
        OnEditorCreated(editor, new EventArgs());
        return editor;
    }
}
