/*
 * A rolling message queue. The AddMessage overloads range from plain text up to a slot, a
 * MessageType, a repeat count and images, or take an IHint, optionally as a priority, and each one
 * returns a Guid. Messages can be added in bulk, cleared, or removed by slot string, by IHint or
 * by Guid.
 */
using System.Drawing;

namespace VELTETOR.Enterprise.UI.Notification
{
    public interface IRollingHint
    {
        #region Methods

        Guid AddMessage(string message);

        Guid AddMessage(IHint hint);

        Guid AddMessage(IHint hint, bool isPriority);

        Guid AddMessage(string message, string slot, MessageType messageType);

        Guid AddMessage(string message, string slot, MessageType messageType, int countOfRepeats);

        Guid AddMessage(string message, string slot, MessageType messageType, int countOfRepeats, Image image);

        Guid AddMessage(string message, string slot, MessageType messageType, int countOfRepeats, Image image, ImageDisplayType imageDisplayType);

        Guid AddMessage(string message, string slot, MessageType messageType, int countOfRepeats, Image leftImage, Image rightImage);

        void AddRangeOfMessages(IEnumerable<IHint> hints);

        void ClearMessages();

        /// <summary>
        /// The slot is the same string the longer AddMessage overloads take, so one call can remove
        /// what was added under that slot.
        /// </summary>
        void RemoveMessage(string slot);

        void RemoveMessage(IHint hint);

        void RemoveMessage(Guid id);
        #endregion
    }
}
