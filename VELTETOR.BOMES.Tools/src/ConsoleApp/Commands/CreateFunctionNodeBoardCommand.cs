/*
 * Creates a function-node board through the builder with argument 30 and diagnostics on startup
 * turned on. It names the board from the required option, ensures an instance with no monitoring
 * service and commits in one unit of work.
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

public class CreateFunctionNodeBoardCommand : DataLayerCommand
{
    public string? BoardName { get; private set; }

    public CreateFunctionNodeBoardCommand()
    {
        AddRequiredOption("n|Name", "", i => BoardName = i);
    }

    public override string Description => "";

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        using (IElrivioUnitOfWork unitOfWork = UnitOfWorkFactory.CreateUnitOfWork())
        {
            var monitoringBoard = PerformanceCaseBuilder.CreateFunctionNodeBoard(unitOfWork, 30);
            monitoringBoard.EnableDiagnosticOnStartup = true;
            // The null-forgiving operator relies on Name being registered as a required option.
            monitoringBoard.Name = BoardName!;

            // This runs before the commit so the instance is stored in the same unit of work.
            monitoringBoard.EnsureInstance(monitoringService: null);
            unitOfWork.CommitChanges();
        }

        return Task.CompletedTask;
    }
}
