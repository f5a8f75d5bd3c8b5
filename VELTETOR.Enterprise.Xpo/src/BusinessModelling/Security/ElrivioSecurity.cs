/*
 * Three linked interfaces for security users and roles: a user adds and lists roles, a role adds
 * and lists users, and a user variant adds a person. Users and roles both build on
 * IXpoPersistentObject, ISystemObject, INamedObject and IIdOriginalSupported. Users also take
 * DevExpress standard and Active Directory authentication contracts.
 */
using DevExpress.ExpressApp.Security;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Organization;
using VELTETOR.Enterprise.Xpo;
using PersistentBase = DevExpress.Persistent.Base;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.BusinessModelling.Security
{
	public interface IElrivioPermissionPolicyUser : IXpoPersistentObject, IElrivioSecurityUser, ISecurityUser, PersistentBase.Security.IAuthenticationStandardUser, PersistentBase.Security.IAuthenticationActiveDirectoryUser, ISystemObject, IIdOriginalSupported, INamedObject
	{
		string UserName { get; set; }

		void AddRole(IElrivioSecurityRole role);
		/// <summary>
		/// HasRole checks by role code string, while AddRole takes a role object.
		/// </summary>
		bool HasRole(string roleCode);
		IEnumerable<IElrivioSecurityRole> Roles { get; }
    }

    public interface IElrivioSecurityRole : IXpoPersistentObject, ICodeIdentifiedObject, ISystemObject, IGuidIdentifiedObject, INamedObject, IIdOriginalSupported
    {
        string Description { get; set; }

        IEnumerable<IElrivioPermissionPolicyUser> Users { get; }

        void AddUser(IElrivioPermissionPolicyUser user);
    }

    public interface IElrivioUserWithPerson : IElrivioPermissionPolicyUser
    {
        IPerson Person { get; set; }
    }
}
