/*
 * Abstract command that imports data from the directory given by the required p option. The
 * derived class supplies the data builder through GetDataBuilder. ExecuteAsync passes the path and
 * the msf flag to that builder's ImportDataFromDirectory. The constructor leaves the inherited
 * login default alone, so the system user is logged in before the import.
 */
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.UniversalConsole.Commands.Database;

public abstract class BaseImportDataFromDirectoryCommand : DataLayerCommand
{
    #region Public Properties

    public override string Description => "Import data from the directory";
    public string Path { get; set; }
    public bool MarkAllStoredObjectsAsFavoriteForAllUsers { get; set; }

    #endregion Public Properties

    #region Public Constructors

    public BaseImportDataFromDirectoryCommand()
    {
        AddRequiredOption("p|Path", "Path to the data directory", x => Path = x);
        // The flag is bound by property name through nameof, so renaming the property keeps the
        // binding intact.
        AddFlag("msf|MarkStoredObjectsAsFavorite", "Marks all stored objects as favorite for all users", nameof(MarkAllStoredObjectsAsFavoriteForAllUsers));
    }

    #endregion Public Constructors

    #region Protected Abstract Methods

    /// <summary>
    /// The result must not be null; ExecuteAsync checks it with ThrowIfNull before importing
    /// anything.
    /// </summary>
    protected abstract DatabaseBuilder.Impl.ElrivioDataBuilder GetDataBuilder();

    #endregion Protected Abstract Methods

    #region Protected Methods

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        DatabaseBuilder.Impl.ElrivioDataBuilder dataBuilder = GetDataBuilder();
        ElrivioInvalidOperationException.ThrowIfNull(dataBuilder);
        dataBuilder.ImportDataFromDirectory(Path, MarkAllStoredObjectsAsFavoriteForAllUsers);

        return Task.CompletedTask;
    }

    #endregion Protected Methods
}
