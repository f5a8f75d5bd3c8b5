/*
 * Bundles a language, a regional format and an optional currency into one object whose values are
 * set once in the constructor and then only read.
 */
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xpo.Globalization
{
    public class GlobalizationInfo
    {
        public ElrivioRegionalFormat RegionalFormat { get; }
        public ElrivioLanguage Language { get; }
        public string Currency { get; }

        /// <summary>
        /// Language comes before regional format here, unlike the property order; an omitted
        /// currency leaves Currency null.
        /// </summary>
        public GlobalizationInfo(
            ElrivioLanguage language,
            ElrivioRegionalFormat regionalFormat,
            string currency = null)
        {
            RegionalFormat = regionalFormat;
            Language = language;

            Currency = currency;
        }
    }
}
