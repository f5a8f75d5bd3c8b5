using System;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Utils;
using VELTETOR.Utils.Security;
using VELTETOR.Enterprise.Xpo.DB;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Organization;
using VELTETOR.Enterprise.DMS;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl
{
    /// <summary>
    /// Options for creating system user accounts. The constructor validates person settings only
    /// when a person is to be created for 'admin' or 'SysAdmin'; otherwise personType and the user
    /// type interface are not checked.
    /// </summary>
    public class SystemUsersOptions
    {
        /// <summary>
        /// Creates SysAdmin user if he does not exists or the password is not correct.
        /// </summary>
        public bool CreateSysAdmin { get; }
        /// <summary>
        /// Creates person for admin 'admin'.
        /// </summary>
        public bool CreatePersonForAdmin { get; }
        /// <summary>
        /// Creates person for system admin 'SysAdmin'.
        /// </summary>
        public bool CreatePersonForSysAdmin { get; }
        public Type PersonType { get; }
        public Type UserType { get; }
        public Type RoleType { get; }
        public SystemUsersOptions(Type userType,
                                  Type roleType,
                                  bool createSysAdmin = true,
                                  bool createPersonForAdmin = false,
                                  bool createPersonForSysAdmin = false,
                                  Type personType = null)
        {
            UserType = userType;
            RoleType = roleType;
            
            CreateSysAdmin = createSysAdmin;
            CreatePersonForAdmin = createPersonForAdmin;
            CreatePersonForSysAdmin = createPersonForSysAdmin;
            PersonType = personType;

            // When either person flag is set, personType must be non-null and implement IPerson,
            // and userType must implement IElrivioUserWithPerson, so a user can be linked to a created
            // person.
            if (createPersonForAdmin || createPersonForSysAdmin)
            {
                if (personType == null)
                    throw new ArgumentException($"Argument 'personType' cannot be null when 'createPersonForAdmin' or 'createPersonForSysAdmin' is true!", nameof(personType));
                if (!typeof(IPerson).IsAssignableFrom(personType))
                    throw new ArgumentException($"Argument 'personType' must implement 'IPerson' interface! Type: {personType.FullName}", nameof(personType));
                if (!typeof(IElrivioUserWithPerson).IsAssignableFrom(userType))
                    throw new ArgumentException($"Argument 'userType' must implement 'IElrivioUserWithPerson' interface! Type: {userType.FullName}", nameof(personType));
            }
        }
    }
}
