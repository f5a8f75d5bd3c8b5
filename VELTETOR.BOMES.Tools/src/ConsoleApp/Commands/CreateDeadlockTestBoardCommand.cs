/*
 * Creates a deadlock test board through the builder with argument 100 and diagnostics on startup
 * turned off. It applies the optional name, ensures an instance with no monitoring service and
 * commits everything in one unit of work.
 */
using DevExpress.Xpo;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.UniversalConsole.Commands;
using VELTETOR.Enterprise.Xpo;
using System.Threading;
using System.Threading.Tasks;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;

namespace VELTETOR.BOMES.Tools.ConsoleApp.Commands;

public class CreateDeadlockTestBoardCommand : DataLayerCommand
{
    public string? BoardName { get; private set; }

    public CreateDeadlockTestBoardCommand()
    {
        AddOption("n|Name", "", i => BoardName = i);
    }

    public override string Description => "";

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        using (IElrivioUnitOfWork unitOfWork = UnitOfWorkFactory.CreateUnitOfWork())
        {
            var monitoringBoard = PerformanceCaseBuilder.CreateDeadlockBoard(unitOfWork, 100);
            monitoringBoard.EnableDiagnosticOnStartup = false;

            // A missing or blank name keeps whatever name the builder gave the board.
            if (!string.IsNullOrWhiteSpace(BoardName))
            {
                monitoringBoard.Name = BoardName;
            }

            // This runs before the commit, so the instance is saved together with the board.
            monitoringBoard.EnsureInstance(monitoringService: null);
            unitOfWork.CommitChanges();
        }

        return Task.CompletedTask;
    }
}
