/*
 * Groups the language, regional format and currency that an IDirectQueryExecutor's LoadLanguage
 * returns.
 */
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xpo.DirectQuery
{
    public class LanguageMetadata
    {
        public ElrivioLanguage Language { get; set; }
        public ElrivioRegionalFormat RegionalFormat { get; set; }
        public string Currency { get; set; }
    }
}
