namespace VELTETOR.Enterprise.Abstractions
{
    /// <summary>
    /// Metody pro zjištění informací a stavu systému a technického vybavení
    /// </summary>
    public interface ISystemInfoProvider
    {
        /// <summary>
        /// Zpřístupňuje textovou informaci o systému a technckém vybavení 
        /// </summary>
        string GetSystemInfoInString();
    }
}
