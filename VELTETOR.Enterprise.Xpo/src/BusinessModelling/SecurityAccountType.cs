using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Kind of security account, each value with its own image.
    /// </summary>
    public enum SecurityAccountType : byte
    {
        /// <summary>
        /// The values are stored as bytes, so keep the numbers fixed.
        /// </summary>
        [ImageName("Enum_PermissionAccountType_User")]
        User = 0,
        [ImageName("Enum_PermissionAccountType_Administrator")]
        Administrator = 1,
        [ImageName("Enum_PermissionAccountType_System")]
        System = 2,

        /// <summary>
        /// Test account: workflow transitions skip its role check. No account type calculation
        /// assigns it.
        /// </summary>
        TestUser = 3,

        /// <summary>
        /// Other names of the values above.
        /// </summary>
        Users = User,
        DefaultUser = User,
        Admin = Administrator,
        AdministratorAccount = Administrator,
        SystemAccount = System,
        SystemUser = System,
        SystemAdministrator = System,
        Droide = System,
        Service = System,
        ServiceAccount = System,
        Administrative = System,
        AppInternalAccount = System,
    }
}
