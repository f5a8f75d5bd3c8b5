/*
 * Builds or refreshes LocalizationDictionary.xlsx at the top of a directory. It first collects the
 * data to localize from every other .xlsx file under that directory, subfolders included. If the
 * dictionary file already exists, its localizations are then merged into the collected set.
 * Finally the combined set is exported to the dictionary file. Merging must come after collecting,
 * because it updates the set gathered from the import files.
 */
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Globalization.Data;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.UniversalConsole.Commands.Localization;

public class SyncLocalizationDictionaryCommand : DataLayerCommand
{
    #region Public Properties

    public override string Description => "Synchronizes the localization dictionary with import data in provided directory";
    public string Path { get; set; }

    #endregion Public Properties

    #region Public Constructors

    public SyncLocalizationDictionaryCommand()
    {
        AddRequiredOption("p|Path", "Path to the directory containing import data", x => Path = x);
    }

    #endregion Public Constructors

    #region Protected Methods

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        // Resolves Path to a DirectoryInfo, which is used both for the file search and as the
        // location of the dictionary.
        DirectoryInfo directory = ElrivioInvalidOperationException.ThrowIfDirectoryDoesNotExist(Path, nameof(Path));

        Application.WriteInfoLine("Loading import data from excel files ... ");

        ElrivioDataLocalizer dataLocalizer = new(ElrivioTypesInfo.Instance);

        DataSetToLocalize dataSetToLocalize = new();

        foreach (FileInfo file in directory.GetFiles("*.xlsx", SearchOption.AllDirectories))
        {
            // Skips names starting with '~', such as Office lock files. It also skips any file
            // whose full path ends in LocalizationDictionary.xlsx in any subfolder, so a name like
            // OldLocalizationDictionary.xlsx is skipped too.
            if (!file.Name.StartsWith('~') && !file.FullName.EndsWith("LocalizationDictionary.xlsx"))
            {
                DataSetToLocalize localItems = dataLocalizer.LoadDataToLocalizeFromExcelFile(file);
                dataSetToLocalize.AddFrom(localItems);

                // Prints the path relative to the root by removing "root\"; for example,
                // C:\data\a\b.xlsx prints as a\b.xlsx.
                Application.WriteInfoLine(" - " + file.FullName.Replace(directory.FullName + "\\", ""));
            }
        }

        Application.WriteEmptyLine();
        Application.WriteInfoLine("Import data were loaded successfully");
        Application.WriteEmptyLine();

        // The dictionary always lives directly in the root directory, never in a subfolder.
        FileInfo dictionaryFile = new(System.IO.Path.Combine(directory.FullName, "LocalizationDictionary.xlsx"));

        if (dictionaryFile.Exists)
        {
            Application.WriteInfo("Loading existing localizations from LocalizationDictionary.xlsx ... ");

            // Reads the existing file into the collected set before the same file is passed to
            // ExportToXlsx.
            dataLocalizer.UpdateFromExistingLocalizationExcelFile(dataSetToLocalize, dictionaryFile);

            Application.WriteInfoLine("OK");
        }

        Application.WriteInfo("Updating LocalizationDictionary.xlsx ... ");

        // Runs whether or not the dictionary file existed before.
        dataLocalizer.ExportToXlsx(dataSetToLocalize, dictionaryFile);

        Application.WriteInfoLine("OK");

        return Task.CompletedTask;
    }

    #endregion Protected Methods
}
