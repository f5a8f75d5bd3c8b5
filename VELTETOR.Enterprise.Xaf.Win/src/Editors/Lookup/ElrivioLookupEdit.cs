/*
 * Provides a lookup editor tied to an ElrivioMemberInfo and, optionally, an
 * ElrivioLookupPropertyEditor. Its repository item is built from whichever of the two is
 * available. When the popup form is created, its list view is adjusted from the member's
 * LookupEditorOptionsAttribute and the auto filter row setting, and subscribers can then customize
 * it further. The popup size comes from the owner frame template's preferred size, scaled for DPI.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraEditors.Popup;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Lookup {
public class ElrivioLookupEdit : LookupEdit {
    private readonly ElrivioLookupPropertyEditor _lookupPropertyEditor;

    public ElrivioRepositoryItemLookupEdit ElrivioProperties => base.Properties as ElrivioRepositoryItemLookupEdit;
    public override string EditorTypeName => nameof(ElrivioLookupEdit);
    public ElrivioMemberInfo MemberInfo { get; }
    public DevExpress.ExpressApp.ListView ListView { get; private set; }

    public event EventHandler<CustomizeLookupFormEventArgs> CustomizeLookupForm;

    public ElrivioLookupEdit(ElrivioMemberInfo memberInfo, ElrivioLookupPropertyEditor lookupEditor = null) {
        MemberInfo = memberInfo;
        _lookupPropertyEditor = lookupEditor;

        // Copies the property editor into the repository item so that FindLookupPropertyEditor and
        // editors created from the item can reach it.
        if(_lookupPropertyEditor != null) {
            if(base.Properties is ElrivioRepositoryItemLookupEdit rep) {
                rep.LookupPropertyEditor = _lookupPropertyEditor;
            }
        }
    }
    /// <summary>
    /// Prefers the editor passed to the constructor and falls back to the one stored on the
    /// repository item; it returns null if neither is set.
    /// </summary>
    public ElrivioLookupPropertyEditor FindLookupPropertyEditor() {
        return _lookupPropertyEditor ?? (base.Properties as ElrivioRepositoryItemLookupEdit)?.LookupPropertyEditor;
    }
    protected override DevExpress.XtraEditors.Repository.RepositoryItem CreateRepositoryItemCore() {
        if(_lookupPropertyEditor != null) {
            return new ElrivioRepositoryItemLookupEdit(_lookupPropertyEditor);
        } else {
            return new ElrivioRepositoryItemLookupEdit(MemberInfo);
        }
    }

    protected override PopupBaseForm CreatePopupForm() {
        // Without a helper no popup form is created.
        if(base.Properties.Helper == null) return null;

        var coreForm = base.CreatePopupForm();
        if(coreForm is LookupEditPopupForm newForm && MemberInfo != null) {
            ListView = newForm.ListView;
            if(newForm.ListView != null) {
                if(MemberInfo.LookupEditorOptionsAttribute != null) {
                    // AllowNew is a keyed set of flags, so this entry only adds the attribute's
                    // vote under its own key and leaves other keys' entries unchanged.
                    newForm.ListView.AllowNew["LookupEditorOptionsAttribute.AllowNew"] = MemberInfo.LookupEditorOptionsAttribute.AllowNew;
                }
                // In an auto filter row the permanent lookup criteria are dropped, and creating or
                // linking objects is turned off under the IsAutoFilterRow key.
                if(ElrivioProperties.IsAutoFilterRow) {
                    newForm.ListView.CollectionSource.Criteria.Remove("PermanentLookupCriteria");
                    newForm.ListView.AllowNew["IsAutoFilterRow"] = false;
                    newForm.ListView.AllowLink["IsAutoFilterRow"] = false;
                }
            }
            // Raised only for a LookupEditPopupForm when MemberInfo is set, after the list view
            // settings above, so handlers can override them.
            CustomizeLookupForm?.Invoke(this, new CustomizeLookupFormEventArgs(newForm, MemberInfo));
        }
        return coreForm;
    }

    protected override Size CalcPopupFormSize() {
        if(PopupForm is LookupEditPopupForm form) {
            // Assumes the owner's frame template is a WinForms Control; its preferred size is
            // turned into a form size and then scaled for the current DPI.
            var control = (Control)form.OwnerEdit.Frame.Template;

            return ScaleDPI.ScaleSize(form.CalcFormSize(control.PreferredSize));
        }

        return base.CalcPopupFormSize();
    }
}
}
