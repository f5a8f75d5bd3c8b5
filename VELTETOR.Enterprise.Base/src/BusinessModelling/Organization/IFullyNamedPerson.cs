using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.Organization
{
    /// <summary>
    /// A named person with titles and middle name.
    /// </summary>
    public interface IFullyNamedPerson : INamedPerson, INamedObject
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
