/*
 * Check-list item identified by a string id, together with its checked state.
 */
namespace VELTETOR.Enterprise.BusinessModelling.UI.CheckList
{
    public interface IStringCheckObjectModificator
    {
        string ObjectId { get; }
        bool IsChecked { get; }
    }
}
