/*
 * Carries the data for one notification link: the persistent object it points to, plus a view id,
 * object id, protocol and tooltip that event handlers may change.
 */
using System;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.NotificationManagement;

public class CustomizeNotificationLinkArgs : EventArgs
{
    /// <summary>
    /// Only the object is fixed after construction; the other four values have public setters so a
    /// handler can rewrite them.
    /// </summary>
    public IXpoPersistentObject Object { get; }
    public string ViewId { get; set; }
    public string ObjectId { get; set; }
    public string Protocol { get; set; }
    public string ToolTip { get; set; }

    public CustomizeNotificationLinkArgs(IXpoPersistentObject obj, string viewId, string objectId, string protocol, string tooltip)
    {
        Object = obj;
        ViewId = viewId;
        ObjectId = objectId;
        Protocol = protocol;
        ToolTip = tooltip;
    }
}
