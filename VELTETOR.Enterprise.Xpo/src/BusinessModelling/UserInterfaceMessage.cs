/*
 * Plain data for a message shown to the user; the icon is Asterisk unless set.
 */
using JetBrains.Annotations;

namespace VELTETOR.Enterprise.BusinessModelling;

public class UserInterfaceMessage
{
    public string Text { get; set; }
    public string Caption { get; set; }
    public UserInterfaceMessageIcon Icon { get; set; } = UserInterfaceMessageIcon.Asterisk;
    public string ImageName { get; set; }
}
