/*
 * Deletes the data of one type, named by the required Type option, by passing that name to a new
 * ElrivioDataBuilder built from the command's unit-of-work factory and application.
 */
namespace VELTETOR.Enterprise.UniversalConsole.Commands.Database;

/// <summary>
/// Deletes all rows of the named type; the type name is required.
/// </summary>
public class DeleteDataCommand : DataLayerCommand
{
    #region Public Properties

    public override string Description => "Delete data from table (type)";
    public string Type { get; private set; }

    #endregion Public Properties

    #region Public Constructors

    public DeleteDataCommand()
    {
        // The callback stores the option text unchanged in Type, which ExecuteAsync reads.
        AddRequiredOption("Type", "Type of the object to be deleted", x => Type = x);
    }

    #endregion Public Constructors

    #region Protected Methods

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        // A new builder is made on each run, and the work is synchronous, so a completed task is
        // returned.
        new DatabaseBuilder.Impl.ElrivioDataBuilder(UnitOfWorkFactory, Application).DeleteData(Type);
        return Task.CompletedTask;
    }

    #endregion Protected Methods
}
