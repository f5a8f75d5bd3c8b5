using System.Collections.Generic;

namespace VELTETOR.Enterprise.BusinessModelling.Organization
{
    /// <summary>
    /// Poskytuje inforamce o tom který typ titulu je na danou kulturu
    /// </summary>
    public interface IPersonSupportedTitle
    {
        /// <summary>
        /// Implementations return a fresh list on each read, so callers may modify it.
        /// </summary>
        IEnumerable<string> SupportedTitlesBeforeName { get; }
        /// <summary>
        /// Entries are matched as plain strings, including punctuation.
        /// </summary>
        IEnumerable<string> SupportedTitlesAfterName { get; }
    }
}
