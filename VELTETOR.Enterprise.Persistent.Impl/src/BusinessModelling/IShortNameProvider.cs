/*
 * Marks a persistent object that has a name, through INamedObject, and also a short name that
 * callers can read and set.
 */
using DevExpress.Xpo.DB;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using VELTETOR.Enterprise.BusinessModelling.UI;
using VELTETOR.Enterprise.Persistent.Impl.Security.CustomAuthentication;
using VELTETOR.Enterprise.Persistent.Impl.Security;
using System.Security.Cryptography.X509Certificates;
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling;
using DevExpress.ExpressApp;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling.General;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public interface IShortNameProvider : IElrivioXPObject, INamedObject
    {
        /// <summary>
        /// A setter is required, so implementers must store the value. The interface sets no rule
        /// on length, uniqueness or how it relates to the full name.
        /// </summary>
        string ShortName { get; set; }
    }
}
