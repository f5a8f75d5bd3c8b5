/*
 * Non-persistent dialog object that holds an editable list of notification recipients and an
 * optional owner of type IWatchersSupported, which only code in the same assembly can set.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Persistent.Impl.UI;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.BusinessObjects
{
    [DomainComponent]
    [TypeId("157656da-bf70-43f0-a316-4544a8f6e3b0")]
    [RemoveXafView(viewType: RemoveViewType.AssignNewModelImplicitly)]
    public class WatcherDialog : BaseNonPersistentClass, IDisabledRefreshAction
    {
        internal IWatchersSupported? WatchersOwner { get; set; }

        /// <summary>
        /// Get-only and created empty, so the list instance never changes; callers add and remove
        /// recipients on this one list.
        /// </summary>
        public BindingList<NotificationRecipient> Recipients { get; } = [];

        public WatcherDialog(Session session) : base(session)
        {
        }
    }
}
