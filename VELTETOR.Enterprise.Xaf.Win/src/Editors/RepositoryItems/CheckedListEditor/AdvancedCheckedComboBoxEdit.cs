/*
 * Checked combo box that edits a CheckedObjectProvider. Its items are built from the provider's
 * entries, sorted by display name, and UpdateProviderFromItems writes the check states back. In a
 * list view, or with no view, it serves as a grid in-place editor. Setting ListViewCurrentObject,
 * directly or through IGridInplaceEdit.GridEditingObject, raises Changing, then reads the provider
 * from the row's PropertyName member, rebuilds the items and raises Changed. In list mode, changes
 * to data bindings also reload the provider and items.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Editors.RepositoryItems.CheckedListEditor;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win.Core;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraEditors;
using VELTETOR.Enterprise.Persistent.Impl.UI.CheckedComboBoxPropertyEditor;
using VELTETOR.Enterprise.Xaf.Win.Editors.CheckedListEditor;
using System;

public class AdvancedCheckedComboBoxEdit : DevExpress.XtraEditors.CheckedComboBoxEdit, IGridInplaceEdit
{
    /// <summary>
    /// Assigned only through ListViewCurrentObject, so every change fires the reload and both
    /// events.
    /// </summary>
    private Object listViewCurrentObject;

    private bool IsListView
    {
        get; set;
    }
    /// <summary>
    /// Uses as, so this is null when the base properties are of another type.
    /// </summary>
    public new AdvancedComboBoxEditRepositoryItem Properties => base.Properties as AdvancedComboBoxEditRepositoryItem;

    public event EventHandler? GridEditingObjectChanged;
    private void OnGridEditingObjectChanged()
    {
        if (GridEditingObjectChanged != null)
        {
            GridEditingObjectChanged(this, null);
        }
    }

    public event EventHandler? GridEditingObjectChanging;
    private void OnGridEditingObjectChanging()
    {
        if (GridEditingObjectChanging != null)
        {
            GridEditingObjectChanging(this, null);
        }
    }

    /// <summary>
    /// LoadGridProviderInListView looks up the row object's member by this name, so it has to be
    /// set before a row object is assigned.
    /// </summary>
    public String PropertyName { get; set; }

    public override string EditorTypeName => "AdvancedCheckedComboBoxEditRepositoryItem";

    public Object ListViewCurrentObject
    {
        get
        {
            return listViewCurrentObject;
        }
        set
        {
            // Object comparison is by reference: assigning the current object again reloads
            // nothing and raises no events.
            if ((listViewCurrentObject != value))
            {
                OnGridEditingObjectChanging();
                listViewCurrentObject = value;
                LoadGridProviderInListView();
                UpdateItemsFromProvider();
                OnGridEditingObjectChanged();
            }
        }
    }

    public CheckedObjectProvider GridEditingProvider { get; set; }

    static AdvancedCheckedComboBoxEdit()
    {
        AdvancedComboBoxEditRepositoryItem.Register();
    }

    public AdvancedCheckedComboBoxEdit()
        : this(null)
    {
        IsListView = true;
    }

    public AdvancedCheckedComboBoxEdit(DevExpress.ExpressApp.View view)
    {
        // A null view counts as a list view; only in that mode are binding changes tracked.
        IsListView = (view == null || view is DevExpress.ExpressApp.ListView);
        if (IsListView)
        {
            this.DataBindings.CollectionChanged += DataBindings_CollectionChanged;
        }
    }
    protected override void Dispose(bool disposing)
    {
        // Unhooks only in list mode, matching the constructor that hooked the handler.
        if (disposing && IsListView)
        {
            this.DataBindings.CollectionChanged -= DataBindings_CollectionChanged;
        }

        base.Dispose(disposing);
    }
    private void LoadGridProviderInListView()
    {
        if (IsListView && ListViewCurrentObject is not null)
        {
            var mi = DevExpress.ExpressApp.XafTypesInfo.Instance.FindTypeInfo(ListViewCurrentObject.GetType()).FindMember(PropertyName);
            // Takes the provider only when the member's declared type is exactly
            // CheckedObjectProvider; otherwise GridEditingProvider keeps its previous value.
            if (mi.MemberType == typeof(CheckedObjectProvider))
            {
                GridEditingProvider = mi.GetValue(ListViewCurrentObject) as CheckedObjectProvider;
            }
        }
    }
    public void UpdateItemsFromProvider()
    {
        // Items are always cleared first, so with no provider the list ends up empty.
        this.Properties.Items.Clear();
        if (GridEditingProvider != null)
        {
            foreach (var provItem in GridEditingProvider.Items.OrderBy(x => x.DisplayName).ToArray())
            {
                this.Properties.Items.Add(new ExtendedCeckedListBoxItem(provItem));
            }
        }
    }
    public CheckedObjectProvider UpdateProviderFromItems()
    {
        if (this.GridEditingProvider != null)
        {
            foreach (ExtendedCeckedListBoxItem item in this.Properties.Items)
            {
                // Each item's Value is used as the provider key; only Checked counts as checked,
                // so Indeterminate is written back as unchecked. The method returns null when
                // there is no provider.
                this.GridEditingProvider.CheckItem((item.Value as string), item.CheckState == System.Windows.Forms.CheckState.Checked);
            }
        }
        return this.GridEditingProvider;
    }

    private void DataBindings_CollectionChanged(System.Object sender, System.ComponentModel.CollectionChangeEventArgs e)
    {
        LoadGridProviderInListView();
        UpdateItemsFromProvider();
    }

    #region IGridInplaceEdit Support

    /// <summary>
    /// Routes the grid's editing object through ListViewCurrentObject, so a grid row change
    /// triggers the same reload and events.
    /// </summary>
    Object IGridInplaceEdit.GridEditingObject
    {
        get
        {
            return ListViewCurrentObject;
        }
        set
        {
            ListViewCurrentObject = value;
        }
    }


    #endregion
}
