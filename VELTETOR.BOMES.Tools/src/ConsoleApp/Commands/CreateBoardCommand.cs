/*
 * Creates a sinus monitoring board through the builder with argument 300, names it from the
 * required Name option and commits it in one unit of work.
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

public class CreateBoardCommand : DataLayerCommand
{
    public string? BoardName { get; private set; }

    public CreateBoardCommand()
    {
        AddRequiredOption("n|Name", "", i => BoardName = i);
    }

    public override string Description => "";

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        using (IElrivioUnitOfWork unitOfWork = UnitOfWorkFactory.CreateUnitOfWork())
        {
            var monitoringBoard = PerformanceCaseBuilder.CreateSinusBoard(unitOfWork, 300);
            monitoringBoard.Name = BoardName;
            // Nothing is saved until this commit, and it must run before the unit of work is
            // disposed.
            unitOfWork.CommitChanges();
        }

        return Task.CompletedTask;
    }
}
