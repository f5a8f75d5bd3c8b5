using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using DevExpress.ExpressApp.Security;
using System;

namespace VELTETOR.Enterprise.Persistent.Impl.Security.CustomAuthentication
{
    /// <summary>
    /// Interface that gives access to additional members not provided by <see cref="AuthenticationStandard"/>
    /// </summary>
    interface IElrivioAuthentication : IAuthenticationStandard
    {
        /// <summary>
        /// The type of the user record that is looked up at logon.
        /// </summary>
        Type UserType { get; set; }
        /// <summary>
        /// Read-only, so the parameters are owned by this object.
        /// </summary>
        ElrivioLogonParameters ElrivioLogonParameters { get; }
    }
}
