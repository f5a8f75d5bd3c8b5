/*
 * Command that purges deleted objects through the shared unit-of-work factory, with the system
 * user login switched off.
 */
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.UniversalConsole.Commands.Database;

public class PurgeDeletedObjectsCommand : DataLayerCommand
{
    #region Public Properties

    public override string Description => "Purge deleted objects from database.";

    #endregion Public Properties

    #region Public Constructors

    public PurgeDeletedObjectsCommand()
    {
        LoginSystemUserBeforeExecution = false;
    }

    #endregion Public Constructors

    #region Protected Methods

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        // WriteInfo ends no line, so "OK" appears on the same line once the purge returns; if the
        // purge throws, "OK" is never written.
        Application.WriteInfo("Deleting all purge deleted objects from the target database ... ");
        UnitOfWorkFactory.PurgeDeletedObjects();
        Application.WriteInfoLine("OK");

        return Task.CompletedTask;
    }

    #endregion Protected Methods
}
