/*
 * Imports security roles from an XML file given by the required FilePath option, handing the path
 * and a system-object mode to ElrivioDataBuilder.ImportRolesFromFile. The mode defaults to
 * SYSTEM_OBJECTS and can be replaced by the som option, whose letter
 * ConvertParameterToSystemObjectMode turns into a mode. The import runs without logging in the
 * system user first.
 */
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters;

namespace VELTETOR.Enterprise.UniversalConsole.Commands.Import;

/// <summary>
/// Imports security roles from an XML file.
/// </summary>
public class ImportRolesFromFileCommand : DataLayerCommand
{
    #region Public Properties

    public override string Description => "Import security roles from xml.";
    public SystemObjectImportMode SystemObjectMode { get; private set; }
    public string FilePath { get; private set; }

    #endregion Public Properties

    #region Public Constructors

    public ImportRolesFromFileCommand()
    {
        LoginSystemUserBeforeExecution = false;
        // The default is set in the constructor, so it stays in effect when the som option is not
        // given.
        SystemObjectMode = SystemObjectImportMode.SYSTEM_OBJECTS;

        AddRequiredOption("fp|FilePath", "Path to xml file.", x => FilePath = x);
        // An unrecognized mode letter throws during option parsing, before execution starts.
        AddOption("som|SystemObjectMode", "Import system object mode. Allowed values: 'a' - All Objects, 's' - System Objects, 'u' - User Objects", x => SystemObjectMode = ConvertParameterToSystemObjectMode(x));
    }

    #endregion Public Constructors

    #region Protected Methods

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        DatabaseBuilder.Impl.ElrivioDataBuilder dataBuilder = new(UnitOfWorkFactory, Application);
        // The import runs synchronously, and the cancellation token is not passed to it.
        dataBuilder.ImportRolesFromFile(FilePath, SystemObjectMode);

        return Task.CompletedTask;
    }

    #endregion Protected Methods
}
