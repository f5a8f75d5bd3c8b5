/*
 * Holds one module's serialized model differences for a single language code, kept as raw bytes.
 */
namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Localization
{
    public class ApplicationModelLocalization
    {
        public string ModuleName { get; set; }
        public string LanguageCode { get; set; }
        public byte[] ModelDiffs { get; set; }
    }
}
