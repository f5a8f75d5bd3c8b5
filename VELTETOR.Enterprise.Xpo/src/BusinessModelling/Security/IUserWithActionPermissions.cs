namespace VELTETOR.Enterprise.BusinessModelling.Security
{
    /// <summary>
    /// Interface pro uživatele, kteří mají příznaky pro povolení nebo zakáz akcí
    /// </summary>
    public interface IUserWithActionPermissions
    {
        /// <summary>
        /// Returns 'true' if the user has a permission value for the specified action ID
        /// </summary>
        bool HasActionPermission(string actionId);
    }
}
