/*
 * Combo box item contract: a string Id plus two separate caption strings.
 */
namespace VELTETOR.Enterprise.BusinessModelling.NonPersistent
{
    public interface IElrivioComboBoxItemObject
    {
        string Id { get; }
        string Caption { get; }
        string SelectedItemCaption { get; }
    }
}
