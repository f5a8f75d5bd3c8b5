/*
 * Command that imports data from the single file named by the required s option. Files ending in
 * .xlsx or .xls go to the Excel importer; every other file goes to the CSV importer, including one
 * with no extension. It builds its own ElrivioDataBuilder on the shared unit-of-work factory and
 * passes both flags and the optional date-time formats string through unchanged. The system user
 * login stays on by default.
 */
namespace VELTETOR.Enterprise.UniversalConsole.Commands.Import;

public class ImportDataFromFileCommand : DataLayerCommand
{
    #region Public Properties

    public override string Description => "Import data from xlsx or csv file";
    public string Source { get; private set; }
    /// <summary>
    /// Both flags start false, the C# default for bool.
    /// </summary>
    public bool DeleteLegacySystemObjects { get; set; }
    public bool ForceSystemObject { get; set; }
    /// <summary>
    /// Stays null when the option is not given and is passed on as it is; the help text names ';'
    /// as the delimiter.
    /// </summary>
    public string CustomDateTimeFormats { get; set; }

    #endregion Public Properties

    #region Public Constructors

    public ImportDataFromFileCommand()
    {
        AddRequiredOption("s|Source", "Data source", x => Source = x);

        AddFlag("dlso|DeleteLegacySystemObjects", "Delete legacy system objects that are not in the import directory.", nameof(DeleteLegacySystemObjects));
        AddFlag("fso|ForceSystemObject", "All object that implements ISystemObject interface will be imported as system object (IsSystemObject=True). Default is False.", nameof(ForceSystemObject));
        AddOption<string>("CustomDateTimeFormats", "DateTime formats which are used in importing excel, delimiter: ';'", x => CustomDateTimeFormats = x);
    }

    #endregion Public Constructors

    #region Protected Methods

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        // Path.GetExtension returns an empty string when there is no extension, so "data" and
        // "data.txt" both go to the CSV branch.
        string? extension = Path.GetExtension(Source);
        // The comparison ignores case, so a file named ".XLSX" is also sent to the Excel importer.
        bool isExcelFile = extension?.ToLowerInvariant() is ".xlsx" or ".xls";

        // A new builder is created on each run from the shared factory and this console
        // application.
        DatabaseBuilder.Impl.ElrivioDataBuilder dataBuilder = new(UnitOfWorkFactory, Application);

        if (isExcelFile)
        {
            dataBuilder.ImportDataFromFile(Source, DeleteLegacySystemObjects, ForceSystemObject, CustomDateTimeFormats);
        }
        else
        {
            dataBuilder.ImportDataFromCsvFile(Source, DeleteLegacySystemObjects, ForceSystemObject, CustomDateTimeFormats);
        }

        return Task.CompletedTask;
    }

    #endregion Protected Methods
}
