/*
 * Command that imports stored components from the directory in the required PathToDirectory
 * option. It calls ImportStoredViewsFromDirectory on a builder created over the shared
 * unit-of-work factory. Both flags start false, and the system user login stays on by default.
 */
namespace VELTETOR.Enterprise.UniversalConsole.Commands.Import;

public class ImportStoredComponentsFromDirectoryCommand : DataLayerCommand
{
    #region Public Properties

    public override string Description => "Import stored components from directory.";
    public string PathToDirectory { get; private set; }
    public bool ForceSystemObject { get; private set; }
    public bool DeleteLegacySystemObjects { get; private set; }

    #endregion Public Properties

    #region Public Constructors

    public ImportStoredComponentsFromDirectoryCommand()
    {
        AddRequiredOption("PathToDirectory", "Data source", x => PathToDirectory = x);
        AddFlag("dlso|DeleteLegacySystemObjects", "Delete legacy system objects that are not in the import directory.", nameof(DeleteLegacySystemObjects));
        AddFlag("fso|ForceSystemObject", "All object implementing ISystemObject interface will import as system objects (Obj.IsSystemObject=True). Default is True.", nameof(ForceSystemObject));
    }

    #endregion Public Constructors

    #region Protected Methods

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        // A fresh builder is created for each run; nothing is kept between executions.
        DatabaseBuilder.Impl.ElrivioDataBuilder dataBuilder = new(UnitOfWorkFactory, Application);
        dataBuilder.ImportStoredViewsFromDirectory(PathToDirectory, DeleteLegacySystemObjects, ForceSystemObject);

        return Task.CompletedTask;
    }

    #endregion Protected Methods
}
