/*
 * Supplies title lists for the Cs variant: 27 titles written before a name and 9 written after it.
 * Both lists are reached only through explicit IPersonSupportedTitle members, so a caller must
 * hold the object as that interface to read them.
 */
using System.Collections.Generic;

namespace VELTETOR.Enterprise.BusinessModelling.Organization
{
    public class PersonSupportedTitleCs : IPersonSupportedTitle
    {
        /// <summary>
        /// Each read allocates a new list instance. Courtesy forms such as Pan and Paní sit
        /// alongside academic degrees, and lowercase doc. and prof. are separate entries beside
        /// Doc. and Prof.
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
        /// Titles written after the name, such as Ph.D. or CSc. MBA appears twice as separate
        /// entries, with and without dots, and each read again returns a fresh list.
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
