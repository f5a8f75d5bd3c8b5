/*
 * One selectable entry of a combo box object, holding a caption, an id and a fixed value. Every
 * change that reaches OnChanged is passed on to the owning combo box through
 * InvokeItemsPropertyChanged, so the owner learns whenever any of its items changes.
 */
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.NonPersistent;

/// <summary>
/// Item of an ElrivioComboBoxObject; any change to it is reported to the owner.
/// </summary>
public class ElrivioComboBoxItemObject<T> : ElrivioNotifyPropertyChangedObject, IElrivioComboBoxItemObject
{
    /// <summary>
    /// Caption and id must be non-blank and owner non-null; the selected-item caption starts equal
    /// to the caption.
    /// </summary>
    internal ElrivioComboBoxItemObject(ElrivioComboBoxObject<T> owner, string id, string caption, T value)
    {
        ElrivioArgumentException.ThrowIfNullOrWhiteSpace(caption, nameof(caption));
        ElrivioArgumentException.ThrowIfNullOrWhiteSpace(id, nameof(id));
        ElrivioArgumentException.ThrowIfNull(owner, nameof(owner));

        this.caption = caption;
        selectedItemCaption = caption;
        Owner = owner;
        Value = value;
        Id = id;
    }

    public string Caption
    {
        get => caption;
        set => SetPropertyValue(nameof(Caption), ref caption, value);
    }

    public string SelectedItemCaption
    {
        get => selectedItemCaption;
        set => SetPropertyValue(nameof(SelectedItemCaption), ref selectedItemCaption, value);
    }

    public string Id { get; set; }

    public T Value { get; }


    private ElrivioComboBoxObject<T> Owner { get; set; }

    protected override void OnChanged(string propertyName, object? oldValue, object? newValue)
    {
        base.OnChanged(propertyName, oldValue, newValue);
        // A caption change copies the new caption into SelectedItemCaption, so a separately set
        // SelectedItemCaption lasts only until the next caption change.
        if (propertyName == nameof(Caption))
        {
            SelectedItemCaption = Caption;
        }

        Owner.InvokeItemsPropertyChanged();
    }

    private string caption;
    private string selectedItemCaption;
}
