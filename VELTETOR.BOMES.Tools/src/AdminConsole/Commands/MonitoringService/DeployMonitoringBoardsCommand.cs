/*
 * Calls EnsureInstance(null) on every monitoring board whose base info is valid, all inside one
 * unit of work, then commits the changes together.
 */
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.UniversalConsole.Commands;

namespace VELTETOR.BOMES.Tools.AdminConsole.Commands.MonitoringService;

public class DeployMonitoringBoardsCommand : DataLayerCommand
{
    public override string Description => "Deploy monitoring boards";

    public DeployMonitoringBoardsCommand() { }

    protected override async Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        using var uow = UnitOfWorkFactory.CreateUnitOfWork();
        foreach (var monitoringBoard in await uow
            .Query<MonitoringBoard>()
            .Where(x => x.BaseMonitoringBoardInfo.IsValid)
            .ToArrayAsync(cancellationToken))
        {
            monitoringBoard.EnsureInstance(null);
        }

        // The single commit after the loop saves all boards at once; an exception inside the loop
        // leaves the using scope without reaching this commit.
        uow.CommitChanges();
    }
}
