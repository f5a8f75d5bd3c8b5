/*
 * A read-only, cloneable notification entry. It has a Guid id, text, a MessageType, primary and
 * secondary images with a display mode, sound behaviour, a repeat count and an interval. It also
 * has a removable flag, the time of the last update, and a target object's id and type.
 */
using System.Drawing;

namespace VELTETOR.Enterprise.UI.Notification
{
    public interface IHint : ICloneable
    {
        #region Properties
        Guid Id { get; }

        string Message { get; }

        MessageType MessageType { get; }

        ImageDisplayType ImageDisplayType { get; }

        SoundNotificationType SoundNotificationType { get; }

        int CountOfRepeats { get; }

        TimeSpan Interval { get; }

        bool IsRemovable { get; }

        Image PrimaryImage { get; }

        Image SecondaryImage { get; }

        DateTime DateLastUpdate { get; }

        object TargetObjectId { get; }

        Type TargetObjectType { get; }
        #endregion
    }
}
