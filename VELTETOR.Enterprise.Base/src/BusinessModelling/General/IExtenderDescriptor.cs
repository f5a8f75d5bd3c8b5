/*
 * Settable captions and confirmation messages for an extender's promote and demote actions.
 */
namespace VELTETOR.Enterprise.BusinessModelling.General
{
    public interface IExtenderDescriptor
    {
        string PromoteCaption { get; set; }
        string DemoteCaption { get; set; }
        string DemoteConfirmationMessage { get; set; }
        string PromoteConfirmationMessage { get; set; }
    }
}
