/*
 * Carries one data change callback from OpcClient to its subscribers: the subscription id, the
 * client handles and the matching LibUA data values, exactly as received.
 */
using LibUA;
using LibUA.Core;
using System;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.OpcUa.OpcUaClient
{
    public class OnNotifyDataChangeNotificationsArgs : EventArgs
    {
        public uint SubscrId { get; }

        public uint[] ClientHandles { get; }

        public DataValue[] Notifications { get; }

        public OnNotifyDataChangeNotificationsArgs(uint subscrId, uint[] clientHandles, DataValue[] notifications)
        {
            SubscrId = subscrId;
            ClientHandles = clientHandles;
            Notifications = notifications;
        }
    }
}
