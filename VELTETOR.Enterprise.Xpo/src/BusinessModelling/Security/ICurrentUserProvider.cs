using VELTETOR.Enterprise.BusinessModelling.Security;

namespace VELTETOR.Enterprise.BusinessModelling.Security
{
    /// <summary>
    /// Gives access to the user who is currently logged in.
    /// </summary>
    public interface ICurrentUserProvider
    {
        /// <summary>
        /// Vrací aktuálního uživatele přímo ze Security, uživatel je načtený ve stejném UnitOfWork, jako dalé pracujete s požadovaným objektem. Tzn. může se jedna o načtení uživatele v UnitOfWork z ObjectSpace.
        /// </summary>
        /// <returns></returns>
        IElrivioSecurityUser GetCurrentUserFromSecurity();
    }
}
