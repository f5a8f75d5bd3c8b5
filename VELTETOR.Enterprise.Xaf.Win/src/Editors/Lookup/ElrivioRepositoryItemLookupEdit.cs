/*
 * Provides the repository item behind ElrivioLookupEdit. It carries the member info, the optional
 * property editor, the auto filter row flag and an object taken from the parent list view.
 * CreateEditor builds the editor from these values. CreateRepositoryItem produces a copy through
 * Clone and then carries the parent list view object across.
 */
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using VELTETOR.Enterprise.Xpo;
using System;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Lookup {
/// <summary>
/// Repository item for ElrivioLookupEdit; registers the editor name once so grids and layouts can
/// create it by name.
/// </summary>
public class ElrivioRepositoryItemLookupEdit : RepositoryItemLookupEdit {
    public const string EditorName = nameof(ElrivioLookupEdit);

    public delegate void EditorCreatedEventHandler(object sender, ElrivioLookupEdit editor);

    public event EditorCreatedEventHandler EditorCreated;

    static ElrivioRepositoryItemLookupEdit() {
        Register();
    }

    public ElrivioRepositoryItemLookupEdit(ElrivioMemberInfo elrivioMemberInfo) {
        MemberInfo = elrivioMemberInfo;
    }

    /// <summary>
    /// Takes MemberInfo from the property editor, so that both constructors leave MemberInfo set
    /// when their argument provides it.
    /// </summary>
    public ElrivioRepositoryItemLookupEdit(ElrivioLookupPropertyEditor lookupPropertyEditor) {
        LookupPropertyEditor = lookupPropertyEditor;
        MemberInfo = lookupPropertyEditor.ElrivioMemberInfo;
    }

    public ElrivioRepositoryItemLookupEdit() { }

    /// <summary>
    /// Repeated calls are harmless because the flag and the registry name are both checked. The
    /// flag is also set when the name was already registered by other code.
    /// </summary>
    public static void Register() {
        if(!IsRegistered && !EditorRegistrationInfo.Default.Editors.Contains(EditorName)) {
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(EditorName, typeof(ElrivioLookupEdit),
                typeof(ElrivioRepositoryItemLookupEdit), typeof(PopupBaseEditViewInfo), new ButtonEditPainter(), true,
                EditImageIndexes.LookUpEdit, typeof(DevExpress.Accessibility.PopupEditAccessible)));
        }

        IsRegistered = true;
    }
    public static bool IsRegistered { get; private set; }

    public bool IsAutoFilterRow { get; set; }
    public override string EditorTypeName => EditorName;

    public ElrivioMemberInfo MemberInfo { get; }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public ElrivioLookupPropertyEditor LookupPropertyEditor { get; internal set; }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public object CurrentObjectFromParentListView { get; private set; }

    /// <summary>
    /// EditorCreated fires before IsAutoFilterRow is copied onto the new editor's repository item,
    /// so handlers still see that flag as false.
    /// </summary>
    public override BaseEdit CreateEditor() {
        var result = new ElrivioLookupEdit(MemberInfo, LookupPropertyEditor);

        EditorCreated?.Invoke(this, result);
        if(IsAutoFilterRow) {
            result.ElrivioProperties.IsAutoFilterRow = IsAutoFilterRow;
        }

        return result;
    }

    /// <summary>
    /// Rebuilds from the property editor when there is one, otherwise from MemberInfo.
    /// IsAutoFilterRow and CurrentObjectFromParentListView are not copied here.
    /// </summary>
    public ElrivioRepositoryItemLookupEdit Clone() {
        if(LookupPropertyEditor != null) {
            return new ElrivioRepositoryItemLookupEdit(LookupPropertyEditor);
        } else {
            return new ElrivioRepositoryItemLookupEdit(MemberInfo);
        }
    }

    protected override RepositoryItem CreateRepositoryItem() {
        var result = Clone();

        // Carries the parent list view object into the copy, which Clone alone leaves unset.
        result.SetCurrentObjectFromParentListView(CurrentObjectFromParentListView);

        return result;
    }

    protected override void Dispose(bool disposing) {
        base.Dispose(disposing);
        if(disposing) {
            // Drops the reference to the parent list view object so a disposed item does not keep
            // it alive.
            CurrentObjectFromParentListView = null;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void SetCurrentObjectFromParentListView(object obj) {
        CurrentObjectFromParentListView = obj;
    }
}
}
