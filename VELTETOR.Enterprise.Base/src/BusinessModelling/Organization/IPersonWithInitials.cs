using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.Organization
{
    /// <summary>
    /// A named person with initials.
    /// </summary>
    public interface IPersonWithInitials : INamedPerson
    {
        /// <summary>
        /// Kompletní iniciály osoby.
        /// </summary>
        string Initials { get; set; }

        /// <summary>
        /// Jednoduché iniciály osoby.
        /// </summary>
        string SimpleInitials { get; set; }

        /// <summary>
        /// Settable indicator of whether the initials are kept synchronized.
        /// </summary>
        bool AreInitialsSynchronized { get; set; }
    }
}
