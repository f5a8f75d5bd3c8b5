/*
 * Plain settable implementation of IExtenderDescriptor holding the promote and demote captions and
 * their confirmation messages.
 */
namespace VELTETOR.Enterprise.BusinessModelling.General
{
    public class ExtenderDescriptor : IExtenderDescriptor
    {
        public string PromoteCaption { get; set; }
        public string DemoteCaption { get; set; }
        public string DemoteConfirmationMessage { get; set; }
        public string PromoteConfirmationMessage { get; set; }
    }
}
