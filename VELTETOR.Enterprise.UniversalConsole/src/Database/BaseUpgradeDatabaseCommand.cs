/*
 * Abstract command that upgrades the database through the builder returned by GetDataBuilder,
 * without logging in the system user first.
 */
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.UniversalConsole.Commands.Database;

public abstract class BaseUpgradeDatabaseCommand : DataLayerCommand
{
    #region Public Properties

    public override string Description => "Upgrade database";

    #endregion Public Properties

    #region Public Constructors

    public BaseUpgradeDatabaseCommand()
    {
        // Clears the login default that the DataLayerCommand constructor set.
        LoginSystemUserBeforeExecution = false;
    }

    #endregion Public Constructors

    #region Protected Abstract Methods

    /// <summary>
    /// Must not return null; ExecuteAsync throws before calling UpgradeDatabase if it does.
    /// </summary>
    protected abstract DatabaseBuilder.Impl.ElrivioDataBuilder GetDataBuilder();

    #endregion Protected Abstract Methods

    #region Protected Methods

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        DatabaseBuilder.Impl.ElrivioDataBuilder dataBuilder = GetDataBuilder();
        ElrivioInvalidOperationException.ThrowIfNull(dataBuilder);

        dataBuilder.UpgradeDatabase();

        return Task.CompletedTask;
    }

    #endregion Protected Methods
}
