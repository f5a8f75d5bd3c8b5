using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.Organization
{
    /// <summary>
    /// Person with prefixed and suffixed titles and initials.
    /// </summary>
    public interface IPersonFullNameBuilder : IPersonWithInitials, INamedPerson
    {
        /// <summary>
        /// Titul za jmenem.
        /// </summary>
        string TitleAfterName { get; set; }

        /// <summary>
        /// Titul před jménem.
        /// </summary>
        string TitleBeforeName { get; set; }

        /// <summary>
        /// Middle name.
        /// </summary>
        string MiddleName { get; set; }
    }
}
