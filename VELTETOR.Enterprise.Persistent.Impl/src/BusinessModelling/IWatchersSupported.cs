using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using DevExpress.ExpressApp.Editors;
using DevExpress.Xpo.Metadata.Helpers;
using DevExpress.Xpo.Metadata;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// If we want to our Business object be watchable, it has to be implemented by this Interface.
    /// </summary>
    public interface IWatchersSupported : IElrivioXPObject
    {
        /// <summary>
        /// The recipients are held in a single string, so several watchers must be packed into one
        /// value.
        /// </summary>
        string WatcherRecipients { get; set; }
    }
}
