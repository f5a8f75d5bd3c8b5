/*
 * Steps interactively through a monitoring board's life, pausing for a key press between stages
 * and forcing garbage collections along the way. It deletes every existing board, builds a test
 * board and ensures its instance. It then starts the board through MonitoringBoardRunner and later
 * stops it. Each stage runs in its own unit of work.
 */
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.UniversalConsole.Commands;
using System;
using System.Linq;
using System.Threading.Tasks;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Tools.AdminConsole.Commands
{
    public class TestBoardMemoryCommand:DataLayerCommand
    {
        public sealed override string Description => "";

        public TestBoardMemoryCommand()
            : base()
        {
        }

        protected sealed override async Task ExecuteAsync(System.Threading.CancellationToken cancellationToken = default)
        {
            Console.WriteLine("Deleting board. Waiting for key press ...");
            Console.ReadKey();
            // Cleanup DB

            using (var uow = this.UnitOfWorkFactory.CreateUnitOfWork())
            {
                // Removes every board queried through BaseMonitoringBoard, so the test starts from
                // an empty set.
                await uow.DeleteAsync(uow.Query<BaseMonitoringBoard>().ToArray(), cancellationToken);
                uow.CommitChanges();
            }

            MonitoringBoard board = null;

            Console.WriteLine("Createing board. Waiting for key press ...");
            Console.ReadKey();
            // Create test data

            using (var uow = this.UnitOfWorkFactory.CreateUnitOfWork())
            {
                board = PerformanceCaseBuilder.CreateFunctionNodeBoard(uow, 30);
                uow.CommitChanges();
            }

            // Find and Setup BOMES

            using (var uow = this.UnitOfWorkFactory.CreateUnitOfWork())
            {
                // The board came from an earlier, disposed unit of work, so it is fetched again
                // into this one before use; the same happens before the start.
                board = uow.GetObject(board);
                board.EnsureInstance();
                uow.CommitChanges();
            }

            // Runs a full collection and the pending finalizers, so the pause that follows sees no
            // leftover garbage.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            TaskUtils.ToSynchronousTask(() => Task.Delay(3000));

            using (var uow = this.UnitOfWorkFactory.CreateUnitOfWork())
            {
                Console.WriteLine("Starting board. Waiting for key press ...");
                Console.ReadKey();
                board = uow.GetObject(board);

                // Blocks until the start finishes. The result carries the board GUID used below to
                // find the running instance, which is then stopped by its id.
                MonitoringBoardTransitionResult result = TaskUtils.ToSynchronousTask(() => MonitoringBoardRunner.Instance.StartMonitoringBoardAsync(board))
                                .WaitForValue();

                GC.Collect();
                GC.WaitForPendingFinalizers();

                Console.WriteLine("Board running. Witing for key press ...");
                Console.ReadKey();

                MonitoringBoardInstance instance = uow.GetObjectByIdentifier<MonitoringBoardInstance>(result.Detail.BoardGuid);

                TaskUtils.ToSynchronousTask(() => MonitoringBoardRunner.Instance.StopMonitoringBoardAsync(instance.Id))
                                .WaitForValue();

                GC.Collect();
                GC.WaitForPendingFinalizers();

                Console.WriteLine("Board stopped. Witing for key press ...");
                Console.ReadKey();
            }
        }
    }
}
