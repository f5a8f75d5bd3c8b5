/*
 * English title lists, reachable only through explicit IPersonSupportedTitle members; each getter
 * builds a new list on every read.
 */
using System.Collections.Generic;

namespace VELTETOR.Enterprise.BusinessModelling.Organization
{
    public class PersonSupportedTitleEn : IPersonSupportedTitle
    {
        /// <summary>
        /// Mixes courtesy forms such as Mr. and Ms. with degree abbreviations; Associate Professor
        /// is a single multi-word entry.
        /// </summary>
        IEnumerable<string> IPersonSupportedTitle.SupportedTitlesBeforeName
        {
            get
            {
                return new List<string>
                {
                    "Associate Professor",
                    "Dr.",
                    "M.Sc.",
                    "M.A.",
                    "M.F.A.",
                    "Mr.",
                    "Mrs.",
                    "Ms.",
                    "D.V.M.",
                    "D.D."
                };

            }
        }

        IEnumerable<string> IPersonSupportedTitle.SupportedTitlesAfterName
        {
            get
            {
                return new List<string>
                {
                    "Ph.D.",
                    "D.Sc.",
                    "jr.",
                    "sen."
                };
            }
        }
    }
}
