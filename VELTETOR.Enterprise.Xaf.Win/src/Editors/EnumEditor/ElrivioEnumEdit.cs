/*
 * An enum combo editor that can limit the selectable values to a given set while still showing a
 * current value that lies outside it. UpdateItemVisibility takes a snapshot of the full item list
 * once, then rebuilds Items from the allowed values and moves the rest to HiddenItems. When the
 * edit value matches a hidden item, the view info writes that item's image and a struck-through
 * description into private DevExpress fields by reflection; the repository item turns on HTML
 * drawing so the strike tags render. The repository item registers the editor, view info and
 * painter under one name and passes the enum type to each editor it creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using VELTETOR.Enterprise.Xpo.BusinessModelling.UI;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.EnumEditor;

public class ElrivioEnumEdit : EnumEdit
{
    #region Constructors

    static ElrivioEnumEdit() => ElrivioRepositoryItemEnumEdit.Register();

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Snapshot of the original items, filled only on the first call that finds items; later calls
    /// reuse it, so items added to Properties afterwards are not picked up.
    /// </summary>
    private List<ImageComboBoxItem> AllItems { get; } = new List<ImageComboBoxItem>();

    public ElrivioEnumEdit(Type type) : base(type) { }

    public override string EditorTypeName => nameof(ElrivioEnumEdit);

    public new ElrivioRepositoryItemEnumEdit Properties => (ElrivioRepositoryItemEnumEdit)base.Properties;

    #endregion Properties

    #region Methods

    internal void UpdateItemVisibility(IEnumerable enumerable, EnumPropertyEditorOptionsAttribute options)
    {
        BeginUpdate();

        object[] items;
        if (AllItems.Count == 0)
        {
            var all = Properties.Items.OfType<ImageComboBoxItem>();
            // Sorting by caption happens only when the snapshot is taken, so the order is fixed
            // from that point on.
            if (options.SortByCaption)
            {
                all = all.OrderBy(x => x.Description);
            }

            var temp = all.ToArray();
            // An empty item list leaves the snapshot empty, so the next call tries again.
            if (temp.Length != 0)
            {
                AllItems.AddRange(temp);
            }
        }

        Properties.Items.Clear();
        // A null enumerable yields null here, and then every item is moved to the hidden list.
        items = enumerable?.OfType<object>()?.ToArray();

        foreach (var item in AllItems)
        {
            // object.Equals compares boxed enum values by value, so an allowed value matches its
            // item even when it is a different box.
            if (items != null && items.Any(x => object.Equals(x, item.Value)))
            {
                Properties.Items.Add(item);
            }
            else
            {
                // Values that are not allowed go to HiddenItems rather than being dropped, so a
                // current value that refers to them can still be drawn.
                Properties.HiddenItems.Add(item);
            }
        }

        ((ElrivioEnumEditViewInfo)base.ViewInfo).RefreshCurrentValue();
        EndUpdate();
    }

    #endregion Methods
}

public class ElrivioEnumEditViewInfo : ImageComboBoxEditViewInfo
{
    #region Constructors

    public ElrivioEnumEditViewInfo(RepositoryItem item) : base(item) { }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// True while the displayed text and image came from a hidden item.
    /// </summary>
    private bool CurrentValueIsRemovedItem { get; set; }

    #endregion Properties

    #region Methods

    /// <summary>
    /// For a hidden value the base update is skipped, which leaves in place the text and image that
    /// UpdateRemovedItem set.
    /// </summary>
    protected override void OnEditValueChanged()
    {
        CurrentValueIsRemovedItem = UpdateRemovedItem(EditValue);

        if (!CurrentValueIsRemovedItem)
            base.OnEditValueChanged();
    }

    /// <summary>
    /// After the items are rebuilt, a value that was shown as removed but is visible again gets its
    /// plain description and image back, and the flag is cleared.
    /// </summary>
    public void RefreshCurrentValue()
    {
        if (EditValue != null && !UpdateRemovedItem(base.EditValue) && CurrentValueIsRemovedItem)
        {
            var item = Item.Items.GetItem(base.EditValue);
            if (item != null)
            {
                typeof(ImageComboBoxEditViewInfo).GetField("imageIndex", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, item.ImageIndex);
                typeof(ImageComboBoxEditViewInfo).GetField("fDisplayText", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, item.Description);
            }

            CurrentValueIsRemovedItem = false;
        }
    }

    /// <summary>
    /// Returns true only when the value is missing from Items but found in HiddenItems. In that
    /// case it sets the item's image and its description wrapped in &lt;s&gt; tags; with
    /// AllowHtmlDraw on, that draws as struck-through text.
    /// </summary>
    public bool UpdateRemovedItem(object value)
    {
        if (value != null && Item.Items.GetItem(value) == null)
        {
            foreach (var item in Item.HiddenItems)
            {
                if (item.Value.Equals(value))
                {
                    typeof(ImageComboBoxEditViewInfo).GetField("imageIndex", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, item.ImageIndex);
                    typeof(ImageComboBoxEditViewInfo).GetField("fDisplayText", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, $"<s>{item.Description}</s>");
                    return true;
                }
            }
        }

        return false;
    }

    public new ElrivioRepositoryItemEnumEdit Item => (ElrivioRepositoryItemEnumEdit)base.Item;

    #endregion Methods
}

[UserRepositoryItem(nameof(Register))]
public class ElrivioRepositoryItemEnumEdit : DevExpress.ExpressApp.Win.Editors.RepositoryItemEnumEdit
{
    #region Fields

    /// <summary>
    /// Kept so CreateEditor can pass the enum type to the ElrivioEnumEdit constructor; the
    /// parameterless constructor leaves it null.
    /// </summary>
    private Type DataType;
    internal const string EditorName = nameof(ElrivioEnumEdit);

    #endregion Fields

    #region Constructors

    /// <summary>
    /// The enum type is kept for CreateEditor; HTML drawing is turned on for the strike-through
    /// display of hidden values.
    /// </summary>
    public ElrivioRepositoryItemEnumEdit(Type type) : base(type)
    {
        DataType = type;
        AllowHtmlDraw = DefaultBoolean.True;
        EditValueChanged += ElrivioRepositoryItemEnumEdit_EditValueChanged;
    }

    private void ElrivioRepositoryItemEnumEdit_EditValueChanged(object sender, EventArgs e)
    {
    }

    public ElrivioRepositoryItemEnumEdit()
    {
        AllowHtmlDraw = DefaultBoolean.True;
    }

    static ElrivioRepositoryItemEnumEdit()
    {
        Register();
    }

    #endregion Constructors

    #region Events

    public event EditorCreatedEventHandler EditorCreated;

    #endregion Events

    #region Properties

    /// <summary>
    /// Filled by ElrivioEnumEdit.UpdateItemVisibility and searched by the view info to draw values
    /// that are no longer selectable.
    /// </summary>
    public List<ImageComboBoxItem> HiddenItems { get; } = new List<ImageComboBoxItem>();

    public static bool IsRegistered { get; private set; }

    public override ImageComboBoxItemCollection Items => base.Items;

    public override string EditorTypeName
    {
        get { return EditorName; }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Skips the registry when this type has already registered or the name is already present, and
    /// then marks the type as registered.
    /// </summary>
    internal static void Register()
    {
        if (!IsRegistered && !EditorRegistrationInfo.Default.Editors.Contains(EditorName))
        {
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(EditorName,
                    typeof(ElrivioEnumEdit),
                    typeof(ElrivioRepositoryItemEnumEdit),
                    typeof(ElrivioEnumEditViewInfo),
                    new DevExpress.XtraEditors.Drawing.ImageComboBoxEditPainter(),
                    true, EditImageIndexes.ImageComboBoxEdit,
                    typeof(DevExpress.Accessibility.PopupEditAccessible))
            );
        }

        IsRegistered = true;
    }

    /// <summary>
    /// Built directly instead of through the base so the stored enum type reaches the
    /// ElrivioEnumEdit constructor; subscribers to EditorCreated then get the new editor.
    /// </summary>
    public override BaseEdit CreateEditor()
    {
        var editor = new ElrivioEnumEdit(DataType);
        EditorCreated?.Invoke(this, editor);
        return editor;
    }

    #endregion Methods

    public delegate void EditorCreatedEventHandler(object sender, ElrivioEnumEdit editor);
}
