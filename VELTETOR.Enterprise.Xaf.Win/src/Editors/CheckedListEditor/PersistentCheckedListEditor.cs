/*
 * XAF property editor that shows a CheckedObjectProvider property as a checked combo box and
 * writes user edits back to it. When the control is created it is bound to the provider and filled
 * from its items, and EditValueChanged rebuilds the provider and reassigns PropertyValue. When
 * View is null, repository item events track each in-place editor, and EditValueChanging applies
 * the change itself. Two flags keep the handlers from reacting to the editor's own updates, and
 * Setup routes object space events to virtual hooks.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using VELTETOR.Enterprise.Persistent.Impl.UI.CheckedComboBoxPropertyEditor;
using VELTETOR.Enterprise.Xaf.Win.Editors.RepositoryItems.CheckedListEditor;
using System;
using System.ComponentModel;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.CheckedListEditor
{

[PropertyEditor(typeof(VELTETOR.Enterprise.Persistent.Impl.UI.CheckedComboBoxPropertyEditor.CheckedObjectProvider), "ELRIVIO PersistentCheckedListEditor", false)]
public class PersistentCheckedListEditor : DXPropertyEditor, IComplexViewItem
{
    /// <summary>
    /// Set while the editor changes values or handler wiring itself, so the change and reset
    /// handlers skip those updates; the handlers clear it again before returning.
    /// </summary>
    private bool IsChangedInternaly;
    protected IObjectSpace ObjectSpace { get; set; }
    protected AdvancedCheckedComboBoxEdit CheckedComboBoxEdit { get; set; }
    /// <summary>
    /// True while the control is being filled from the provider; change handlers here and in the
    /// subclass ignore changes made then.
    /// </summary>
    protected bool IsOnControlCreated { get; set; }
    public PersistentCheckedListEditor(Type objectType, IModelMemberViewItem model)
        : base(objectType, model)
    {
    }

    /// <summary>
    /// The control is first filled from the provider in OnControlCreated. Later reads reload it
    /// from the current provider.
    /// </summary>
    protected override void ReadValueCore()
    {
        // Skips when there is no control yet or a load is already under way, so a read triggered
        // during loading does not start a second one.
        if (Control == null || CheckedComboBoxEdit == null || IsOnControlCreated)
            return;
        IsOnControlCreated = true;
        // Detaching from the old provider first means its resets no longer refresh this control.
        if (CheckedComboBoxEdit.GridEditingProvider != null)
            CheckedComboBoxEdit.GridEditingProvider.ResetRequested -= CheckedObjectProviderPropertyValue_ResetRequested;
        CheckedComboBoxEdit.GridEditingProvider = PropertyValue as CheckedObjectProvider;
        if (CheckedComboBoxEdit.GridEditingProvider != null)
        {
            CheckedComboBoxEdit.UpdateItemsFromProvider();
            CheckedComboBoxEdit.GridEditingProvider.ResetRequested += CheckedObjectProviderPropertyValue_ResetRequested;
        }
        IsOnControlCreated = false;
    }

    /// <summary>
    /// Commit handling depends on Setup: Committing and Committed are forwarded to the virtual
    /// hooks, and Refreshing turns change tracking off.
    /// </summary>
    public void Setup(IObjectSpace objectSpace, XafApplication application)
    {
        ObjectSpace = objectSpace;
        ObjectSpace.Committing += ObjectSpace_Committing;
        ObjectSpace.Committed += ObjectSpace_Committed;
        ObjectSpace.Refreshing += ObjectSpace_Refreshing;
    }

    private void ObjectSpace_Refreshing(object sender, CancelEventArgs e)
    {
        ObjectSpace.NonPersistentChangesEnabled = false;
    }

    private void ObjectSpace_Committed(object sender,EventArgs e)
    {
        ObjectSpaceCommitted(sender,e);
    }

    private void ObjectSpace_Committing(object sender, CancelEventArgs e)
    {
        ObjectSpaceCommiting(sender, e);
    }

    protected virtual void ObjectSpaceCommiting(object sender, CancelEventArgs e)
    {

    }

    protected virtual void ObjectSpaceCommitted(object sender, EventArgs e)
    {
       
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
        return new AdvancedComboBoxEditRepositoryItem();
    }

    protected override object CreateControlCore()
    {
        return new AdvancedCheckedComboBoxEdit(View);
        
    }

    protected override void OnControlCreated()
    {
        // The flag is raised before the base call and kept up while items load, so value-change
        // events raised during setup are ignored.
        IsOnControlCreated = true;
        base.OnControlCreated();

        CheckedComboBoxEdit = (AdvancedCheckedComboBoxEdit)Control;
        CheckedComboBoxEdit.GridEditingProvider = PropertyValue as CheckedObjectProvider;
        // A property value that is null or not a CheckedObjectProvider throws.
        if (CheckedComboBoxEdit.GridEditingProvider != null)
        {
            CheckedComboBoxEdit.UpdateItemsFromProvider();
            CheckedComboBoxEdit.GridEditingProvider.ResetRequested += CheckedObjectProviderPropertyValue_ResetRequested;
        }
        else
            throw new InvalidOperationException("BaseCheckedListEditor can be used only in classes which implements IBaseCheckedListEditorSupported.");
        IsOnControlCreated = false;
    }

   

    private void Control_EditValueChanged(object sender, EventArgs e)
    {
        // Handles only user edits: not internal changes, not changes made during loading, and only
        // when a provider is bound.
        if (IsChangedInternaly == false && IsOnControlCreated == false && CheckedComboBoxEdit.GridEditingProvider != null)
        {
            CheckedObjectProvider providerValue = CheckedComboBoxEdit.UpdateProviderFromItems();
            if (View != null)
            {
                // Assigning null first lets the setter see a change even when providerValue is the
                // same instance already stored.
                PropertyValue = null;
                PropertyValue = providerValue;
            }
            NonPersistentValueChanged();
        }
        IsChangedInternaly = false;
    }

    /// <summary>
    /// By default the value is stored; the non-persistent subclass enables tracking and raises a
    /// control value change instead.
    /// </summary>
    protected virtual void NonPersistentValueChanged()
    {
        OnValueStored();
    }

    protected override void SetupRepositoryItem(RepositoryItem item)
    {
        base.SetupRepositoryItem(item);
        var advancedComboBoxEditRepositoryItem = item as AdvancedComboBoxEditRepositoryItem;
        advancedComboBoxEditRepositoryItem.CustomDisplayText += repositoryItem_CustomDisplayText;

        // Display text and value changes are wired for every item; the editor-created and changing
        // handlers are added only when View is null.
        advancedComboBoxEditRepositoryItem.EditValueChanged += Control_EditValueChanged;
        if (View == null)
        {
            advancedComboBoxEditRepositoryItem.EditorCreated += repositoryItem_EditorCreated;
            advancedComboBoxEditRepositoryItem.EditValueChanging += repositoryItem_EditValueChanging;
        }
    }

    private void repositoryItem_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
    {
        // Joins the display names of the checked items with ", ": for A, B and C with A and C
        // checked, this gives "A, C". Without a provider, the text is blanked only when View is
        // null.
        if (e.Value is CheckedObjectProvider checkedObjectProvider && checkedObjectProvider.Items != null)
        {
            e.DisplayText = string.Join(", ", checkedObjectProvider.Items.Where(x => x.IsChecked).Select(x => x.DisplayName));
        }
        else
            if (View == null)
            e.DisplayText = "";
    }

    private void repositoryItem_EditorCreated(object sender, EventArgs e)
    {
        // Records each new in-place editor, gives it the property name and follows its switches
        // between grid editing objects.
        CheckedComboBoxEdit = (sender as AdvancedCheckedComboBoxEdit);
        CheckedComboBoxEdit.PropertyName = PropertyName;
        CheckedComboBoxEdit.GridEditingObjectChanged += ListViewCheckedEdit_GridEditingObjectChanged;
        CheckedComboBoxEdit.GridEditingObjectChanging += ListViewCheckedEdit_GridEditingObjectChanging;
    }

    private void ListViewCheckedEdit_GridEditingObjectChanging(object sender, EventArgs e)
    {
        // The reset handler leaves the old provider here, and GridEditingObjectChanged attaches it
        // to the new one, so only the current provider's resets reach this editor.
        IsChangedInternaly = true;
        if (CheckedComboBoxEdit.GridEditingProvider != null)
        {
            CheckedComboBoxEdit.GridEditingProvider.ResetRequested -= CheckedObjectProviderPropertyValue_ResetRequested;
        }
        IsChangedInternaly = false;
    }

    private void CheckedObjectProviderPropertyValue_ResetRequested(object sender, EventArgs e)
    {
        // On a provider reset, reloads the items and pushes the provider into both the control and
        // PropertyValue, unless the editor is making the change itself.
        if (IsChangedInternaly == false && CheckedComboBoxEdit.GridEditingProvider != null)
        {
            CheckedComboBoxEdit.UpdateItemsFromProvider();
            CheckedComboBoxEdit.EditValue = CheckedComboBoxEdit.GridEditingProvider;
            PropertyValue = CheckedComboBoxEdit.GridEditingProvider;
        }
    }
    private void ListViewCheckedEdit_GridEditingObjectChanged(object sender, EventArgs e)
    {
        IsChangedInternaly = true;
        if (CheckedComboBoxEdit.GridEditingProvider != null)
        {
            CheckedComboBoxEdit.GridEditingProvider.ResetRequested += CheckedObjectProviderPropertyValue_ResetRequested;
        }
        IsChangedInternaly = false;
    }

    private void repositoryItem_EditValueChanging(object sender, ChangingEventArgs e)
    {

        // A string is compared with the Ids of the checked items joined by ", ": an old value "1,
        // 3" and a new provider with items 1 and 3 checked are equal, so nothing changes. Null to
        // null, and null to or from a blank string, also count as no change; other pairs are
        // compared by reference.
        if (IsChangedInternaly == false)
        {
            if (e.OldValue is string oldStringValue && e.NewValue is CheckedObjectProvider newCheckedObjectProvider1)
            {
                var stringsAreEqual = oldStringValue == string.Join(", ", newCheckedObjectProvider1.Items.Where(x => x.IsChecked).Select(x => x.Id));
                e.Cancel = stringsAreEqual;
            }
            else
            if (e.OldValue is CheckedObjectProvider oldCheckedObjectProvider && e.NewValue is string newStringValue)
            {
                var stringsAreEqual = newStringValue == string.Join(", ", oldCheckedObjectProvider.Items.Where(x => x.IsChecked).Select(x => x.Id));
                e.Cancel = stringsAreEqual;
            }
            else
            if (e.OldValue == null && e.NewValue == null)
            {
                e.Cancel = true;
            }
            else
            if (e.OldValue == null && e.NewValue is string ns)
            {
                e.Cancel = string.IsNullOrWhiteSpace(ns);
            }
            else
            if (e.OldValue is string os && e.NewValue == null)
            {
                e.Cancel = string.IsNullOrWhiteSpace(os);
            }
            else
                e.Cancel = e.OldValue == e.NewValue;

            // Keeps the nested EditValue assignments below from being handled again as user edits.
            IsChangedInternaly = true;
            if (!e.Cancel)
            {
                // Clearing EditValue first makes the rebuilt provider register as a new value.
                CheckedComboBoxEdit.EditValue = null;
                CheckedComboBoxEdit.EditValue = CheckedComboBoxEdit.UpdateProviderFromItems();
                NonPersistentValueChanged();
                CheckedComboBoxEdit.GridEditingProvider.UpdateOwner();

            }
                // The incoming change is cancelled in every case; when a change was detected, the
                // editor has already set its own value above.
                e.Cancel = true;
            IsChangedInternaly = false;

        }
    }
}

}
