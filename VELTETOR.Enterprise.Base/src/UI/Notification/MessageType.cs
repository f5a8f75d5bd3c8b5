/*
 * Unknown, 0, is the default value, and the severities run from Hint at 1 to Fatal at 7, followed
 * by NoAlert at 8.
 */
namespace VELTETOR.Enterprise.UI.Notification
{
    public enum MessageType
    {
        Unknown = 0,
        Hint = 1,
        Trace = 2,
        Debug = 3,
        Info = 4,
        Warn = 5,
        Error = 6,
        Fatal = 7,
        NoAlert = 8
    }
}
