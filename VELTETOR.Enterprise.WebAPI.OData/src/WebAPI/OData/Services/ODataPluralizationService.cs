/*
 * Pluralizes names with the Pluralize.NET library, except that "Person" becomes "Persons" and
 * names ending in "Info" are handled by string replacement.
 */
using Pluralize.NET;
using VELTETOR.Enterprise.WebAPI.OData.Abstractions;

namespace VELTETOR.Enterprise.WebAPI.OData.Services
{
    public class ODataPluralizationService : IODataPluralizationService
    {
        Pluralizer PluralizationService { get; }
        = new Pluralizer();

        public virtual string Pluralize(string text)
        {
            if (text == "Person")
                return "Persons";
            // Replace changes every "Info" in the name, not just the ending: "InfoDisplayInfo"
            // becomes "InfosDisplayInfos".
            if (text.EndsWith("Info"))
                return text.Replace("Info", "Infos");
            return PluralizationService.Pluralize(text);
        }
    }
}
