/*
 * Object whose visibility is controlled per user and per role through VisibilityLink records. It
 * exposes its links, add and remove overloads for a user or a role, and a visibility mode. It
 * combines this with Guid identity and user and object ownership.
 */
using System.Collections.Generic;
using DevExpress.ExpressApp.Utils;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Enterprise.Persistent.Impl.Security;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.UI;
using DevExpress.Xpo.Metadata.Helpers;
using DevExpress.ExpressApp.Security;
using DevExpress.Xpo.Metadata;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public interface IVisibilitySupported : IElrivioXPObject, IGuidIdentifiedObject, IObjectUserOwner, IObjectOwner
    {
        IEnumerable<VisibilityLink> VisibilityLinks { get; }
        /// <summary>
        /// Returns the VisibilityLink for the grant, so callers can keep working with that link.
        /// </summary>
        VisibilityLink AddVisibility(PermissionPolicyUser user);
        VisibilityLink AddVisibility(PermissionPolicyRole role);
        /// <summary>
        /// The remove overloads return nothing, so the call does not tell the caller whether a
        /// matching link existed.
        /// </summary>
        void RemoveVisibility(PermissionPolicyUser user);
        void RemoveVisibility(PermissionPolicyRole role);
        ElrivioVisibilityMode VisibilityMode { get; set; }
    }
}
