/*
 * None, 0, is the default value, so an unset hint plays no sound.
 */
namespace VELTETOR.Enterprise.UI.Notification
{
    public enum SoundNotificationType
    {
        None = 0,
        FirstView = 1,
        Always = 2
    }
}
