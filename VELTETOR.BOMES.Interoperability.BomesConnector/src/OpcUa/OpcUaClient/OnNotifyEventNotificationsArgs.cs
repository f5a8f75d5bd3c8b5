/*
 * Carries one event notification callback from OpcClient to its subscribers: the subscription id,
 * the client handles and the notification rows as untyped object arrays, unchanged.
 */
using System;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.OpcUa.OpcUaClient
{
    public class OnNotifyEventNotificationsArgs : EventArgs
    {
        public uint SubscrId { get; }

        public uint[] ClientHandles { get; }

        public object[][] Notifications { get; }

        public OnNotifyEventNotificationsArgs(uint subscrId, uint[] clientHandles, object[][] notifications)
        {
            SubscrId = subscrId;
            ClientHandles = clientHandles;
            Notifications = notifications;
        }
    }
}
