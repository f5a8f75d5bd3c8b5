/*
 * Implements IElrivioSecurityUser with plain settable properties held in memory; UserImpersonation
 * stores two of these, the original user and the impersonated one.
 */
using System;

namespace VELTETOR.Enterprise.BusinessModelling.Security
{

    public partial class SecurityUserInMemory : IElrivioSecurityUser
    {

        #region IElrivioSecurityUser

        public int Id { get;set;}

        public Guid Guid { get; set; }

        /// <summary>
        /// Null means no notification recipient is set for this user.
        /// </summary>
        public Guid? NotificationRecipientGuid { get; set; }

        public bool NotificationAboutMyChangesEnabled { get; set; }

        public SecurityAccountType AccountType { get; set; }

        public ElrivioLanguage Language { get; set; }

        public ElrivioRegionalFormat RegionalFormat { get; set; }

        /// <summary>
        /// Not declared on IElrivioSecurityUser itself, so this comes from ISecurityUser.
        /// </summary>
        public string UserName { get; set; }

        public bool IsActive { get; set; }

        public string Name { get;set; }

        #endregion IElrivioSecurityUser

    }
}
