/*
 * Runs a console command that drops the objects of the target database schema through
 * UnitOfWorkFactory.DropSchema, leaving the database itself, and reports progress to the console.
 */
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.UniversalConsole.Commands.Database;

/// <summary>
/// Drops all objects in the target schema and keeps the empty database.
/// </summary>
public class ClearSchemaCommand : DataLayerCommand
{
    #region Public Properties

    public override string Description => "Clear database schema. Empty database will remain. Works only with MSSQL provider!!!";
    public override bool UsesConnectionString => true;

    #endregion Public Properties

    #region Public Constructors

    public ClearSchemaCommand()
    {
        // The schema is dropped without logging in the system user first.
        LoginSystemUserBeforeExecution = false;
    }

    #endregion Public Constructors

    #region Protected Methods

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        Application.WriteInfo("Deleting schema of the target database ... ");
        UnitOfWorkFactory.DropSchema();
        // OK is printed on the same line as the progress message, and only if DropSchema returns
        // without throwing.
        Application.WriteInfoLine("OK");

        return Task.CompletedTask;
    }

    #endregion Protected Methods
}
