/*
 * Supplies title lists for the Sk variant through explicit IPersonSupportedTitle members. Both
 * lists hold exactly the same entries, in the same order, as PersonSupportedTitleCs: 27 titles
 * before the name and 9 after.
 */
using System.Collections.Generic;

namespace VELTETOR.Enterprise.BusinessModelling.Organization
{
    public class PersonSupportedTitleSk : IPersonSupportedTitle
    {
        /// <summary>
        /// Each read allocates a new list. Lowercase doc. and prof. are listed beside Doc. and
        /// Prof., and courtesy forms such as Pan, Paní and Slečna sit among the degrees.
        /// </summary>
        IEnumerable<string> IPersonSupportedTitle.SupportedTitlesBeforeName
        {
            get
            {
                return new List<string>
                {
                    "Bc.", // Bakalář
                    "BcA.", // Bakalář umění
                    "Doc.", // Docent
                    "doc.",
                    "Dr.", // Doktor
                    "Ing.", // Inženýr
                    "JUDr.", // Doktor práv
                    "MgA.", // Magistr umění
                    "Mgr.", // Magistr
                    "MDDR.",
                    "MUDr.", // Doktor lékařství
                    "MVDr.", // Doktor veterinárního lékařství
                    "P.",
                    "Pan",
                    "PaedDr.", // Pedagogické
                    "Paní",
                    "PharmDr.", // Farmacie
                    "PhDr.", // Humanitní
                    "PhMr.", // Farmacie
                    "Pí.",
                    "Prof.", // Profesor
                    "prof.",
                    "RNDr.",
                    "Sl.",
                    "Slečna",
                    "ThDr.",
                    "ThLic."
                };

            }
        }

        /// <summary>
        /// Post-name titles, including both MBA spellings as separate entries; each read returns a
        /// fresh list.
        /// </summary>
        IEnumerable<string> IPersonSupportedTitle.SupportedTitlesAfterName
        {
            get
            {
                return new List<string>
                {
                    "CSc.",
                    "DiS.",
                    "DrSc.", // Doktor věd
                    "MBA",
                    "M.B.A.",
                    "ml.",
                    "Ph.D.", // Doktor
                    "st.",
                    "Th.D."
                };
            }
        }
    }
}
