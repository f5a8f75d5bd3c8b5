using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.Organization
{
    /// <summary>
    /// Person with first and last names.
    /// </summary>
    public interface INamedPerson
    {
        /// <summary>
        /// Jméno Name
        /// </summary>
        string FirstName { get; set; }

        /// <summary>
        /// Příjmení Surname
        /// </summary>
        string LastName { get; set; }
    }
}
