using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.Database.Scripts;

/// <summary>
/// Update registered by the script.
/// </summary>
public class UpdateAction
{
    /// <summary>
    /// Filled by RegisterImportDataFromEmbeddedResource; a later call overwrites the earlier
    /// registration.
    /// </summary>
    internal IDataImportSource DataSource { get; private set; }
    internal string WorksheetName { get; private set; }
    internal ImportOptions Options { get; private set; }

    public string LanguageCode { get; }

    /// <summary>
    /// The language code is stored as given; null is not rejected.
    /// </summary>
    public UpdateAction(string languageCode)
    {
        LanguageCode = languageCode;
    }

    /// <summary>
    /// Register the data source and worksheet for data import update.
    /// </summary>
    public void RegisterImportDataFromEmbeddedResource(IDataImportSource dataImportSource, string worksheetName, ImportOptions options = null)
    {
        DataSource = dataImportSource;
        WorksheetName = worksheetName;
        Options = options;
    }
}
