/*
 * Variant of the persistent checked-list editor for the same provider type, registered under its
 * own alias. It turns on non-persistent change tracking only for user edits and turns it off again
 * after a commit. Before a commit it tells each modified supporting object which provider property
 * to save.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using System;
using System.ComponentModel;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.CheckedListEditor
{

[PropertyEditor(typeof(VELTETOR.Enterprise.Persistent.Impl.UI.CheckedComboBoxPropertyEditor.CheckedObjectProvider), "ELRIVIO NonPersistentCheckedListEditor", false)]
public class NonPersistentCheckedListEditor : PersistentCheckedListEditor, IComplexViewItem
{
    public NonPersistentCheckedListEditor(Type objectType, DevExpress.ExpressApp.Model.IModelMemberViewItem viewItem)
        : base(objectType, viewItem)
    {

    }

    protected override void NonPersistentValueChanged()
    {
        // Tracking is on only outside value reads and control setup, so filling the items is not
        // tracked as a change; the edit is then reported as a control value change instead of
        // through OnValueStored.
        ObjectSpace.NonPersistentChangesEnabled = !IsValueReading && !IsOnControlCreated;
        this.OnControlValueChanged();
    }



    protected override void ObjectSpaceCommitted(object sender,EventArgs e)
    {
        base.ObjectSpaceCommitted(sender,e);
        ObjectSpace.NonPersistentChangesEnabled = false;
    }

    protected override void ObjectSpaceCommiting(object sender, CancelEventArgs e)
    {
        base.ObjectSpaceCommiting(sender, e);
        // With a bound provider, only that provider's property name is saved; otherwise every
        // member typed CheckedObjectProvider on each modified supporting object is saved by name.
        if (CheckedComboBoxEdit != null && CheckedComboBoxEdit.GridEditingProvider != null)
        {
            var objectSpace = sender as IObjectSpace;
            if (objectSpace.ModifiedObjects != null)
            {
                foreach (var obj in objectSpace.ModifiedObjects.OfType<Persistent.Impl.UI.CheckedComboBoxPropertyEditor.INonPersistentCheckedListEditorSupported>())
                {
                    obj.OnCheckedListEitorSave(CheckedComboBoxEdit.GridEditingProvider.PropertyName);
                }
            }
        }
        else
        {
            foreach (var x in (sender as IObjectSpace).ModifiedObjects
                .OfType<Persistent.Impl.UI.CheckedComboBoxPropertyEditor.INonPersistentCheckedListEditorSupported>())
            {
                foreach (IMemberInfo memberInfo in XafTypesInfo.Instance.FindTypeInfo(x.GetType()).Members.Where(x => x.MemberType == typeof(Persistent.Impl.UI.CheckedComboBoxPropertyEditor.CheckedObjectProvider)))
                    x.OnCheckedListEitorSave(memberInfo.Name);
            }
        }
    }
}
}
