using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Interface pro objekty, které vlastní <see cref="PersistentPropertyCalculator"/>
    /// </summary>
    public interface IPersistentPropertyCalculatorOwner : IXpoPersistentObject
    {
        /// <summary>
        /// Zajišťuje persistentní výpočty
        /// </summary>
        PersistentPropertyCalculator PersistentPropertyCalculator { get; }

        /// <summary>
        /// Registruje údaje do <see cref="PersistentPropertyCalculator"/>, který provede výpočty na základě těchto údajů
        /// </summary>
        /// <param name="property">metadata dané persistentní vypočítávané vlastnosti a akce pro provedení jejího výpočtu</param>
        void InitializePersistentPropertyCalculations(CalculatedProperty property);

        /// <summary>
        /// Metoda pro provedení výpočtů vyhlášených pomocí <see cref="InitializePersistentPropertyCalculations"/>
        /// </summary>
        void Save();
    }
}
