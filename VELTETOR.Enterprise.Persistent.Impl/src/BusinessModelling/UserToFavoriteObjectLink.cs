/*
 * Persistent link entity with a 64-bit identifier; its columns and registration are declared in
 * the other partial part.
 */
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;

namespace VELTETOR.Enterprise.BusinessModelling
{
    [DevExpress.Xpo.OptimisticLocking(false)]
    [DevExpress.Xpo.DeferredDeletion(false)]
    public sealed partial class UserToFavoriteObjectLink : ElrivioBaseObject, IInt64IdentifiedObject
    {
        /// <summary>
        /// Only passes the session to ElrivioBaseObject.
        /// </summary>
        public UserToFavoriteObjectLink(DevExpress.Xpo.Session session) : base(session)
        {
        }
    }
}
