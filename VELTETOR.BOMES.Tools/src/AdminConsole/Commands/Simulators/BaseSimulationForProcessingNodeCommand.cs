/*
 * Looks up the processing node named by the required -s option and checks that it is tied to a
 * device. It then calls the subclass's per-node ExecuteAsync over and over until cancellation is
 * requested. All of this happens inside one unit of work that is committed at the end.
 */
using VELTETOR.Enterprise;
using VELTETOR.Utils;
using System;
using System.Threading.Tasks;
using VELTETOR.BOMES.Persistent;

namespace VELTETOR.BOMES.Tools.AdminConsole.Commands.Simulators
{
    public abstract class BaseSimulationForProcessingNodeCommand:BaseSimulationCommand
    {
        public string SignalIdentifier { get; private set; }


        public BaseSimulationForProcessingNodeCommand()
            : base()
        {
            this.AddRequiredOption("s|Signal", "Signal identifier. Id (int), Guid, IdOriginal or Name can be used as identifier.", i => SignalIdentifier = i);
        }

        protected sealed override async Task ExecuteAsync(System.Threading.CancellationToken cancellationToken = default)
        {
            // Prepares the evaluator, the interval and the start date before the first step.
            await base.ExecuteAsync(cancellationToken);
            using (var uow = this.UnitOfWorkFactory.CreateUnitOfWork())
            {
                ProcessingNode node = ConsoleHelper.FindObjectByIdentifier<ProcessingNode>(uow, this.SignalIdentifier);
                ElrivioInvalidOperationException.ThrowIfNull(node, nameof(node));

                // Only ModbusReader and Snap7Reader nodes yield a device. Any other node type
                // leaves this null and is rejected below, as is a reader whose device is null or
                // deleted.
                DataSource device = null;
                if (node is ModbusReader modbusReader)
                {
                    device = modbusReader.ModbusDevice;
                }
                else if (node is Snap7Reader snap7Reader)
                {
                    device = snap7Reader.Snap7Device;
                }

                if (device.IsNullOrDeleted())
                {
                    throw new InvalidOperationException($"Simulation of processing node {node} " +
                                                        $"can not be executed, because this node is not associated to " +
                                                        $"any device (to be simulated).");
                }

                // The node itself, not the device, is passed on, so subclasses read the device
                // from the node. Each call is one step (one value, one sampling delay); the steps
                // repeat until the command is cancelled.
                while (!cancellationToken.IsCancellationRequested)
                    await ExecuteAsync(node, cancellationToken);
                // Reached only after the loop sees a cancellation request between steps.
                uow.CommitChanges();
            }
        }

        /// <summary>
        /// Each call to an implementation produces one step; the pacing between steps is left to
        /// the implementation.
        /// </summary>
        protected abstract Task ExecuteAsync(ProcessingNode node, System.Threading.CancellationToken cancellationToken = default);
    }
}
