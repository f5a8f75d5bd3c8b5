/*
 * Persistent record that grants visibility of a source object to a user or a role. It keeps the
 * source's Guid, which may be null, and its business-model type. GetSourceObject returns the
 * source as an IVisibilitySupported.
 */
using System;
using DevExpress.ExpressApp.Utils;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using DevExpress.Xpo.Metadata.Helpers;
using DevExpress.Xpo.Metadata;
namespace VELTETOR.Enterprise.BusinessModelling
{ 

    public interface IVisibilityLink : IElrivioXPObject
    {
        IVisibilitySupported GetSourceObject();
        string Name { get; }
        Guid? SourceObjectGuid { get; set; }
        BusinessModelType SourceObjectType { get; set; }
        /// <summary>
        /// Role and User are separate properties, so one link type can name either kind of grantee.
        /// </summary>
        PermissionPolicyRole Role { get; set; }
        PermissionPolicyUser User { get; set; }

    }
}
