/*
 * Looks up the device named by the required -d option inside one unit of work. It hands that
 * device to a single call of the subclass's ExecuteAsync, then commits the unit of work.
 */
using VELTETOR.Enterprise;
using VELTETOR.Utils;
using System;
using System.Threading.Tasks;
using VELTETOR.BOMES.Persistent;

namespace VELTETOR.BOMES.Tools.AdminConsole.Commands.Simulators
{
    public abstract class BaseSimulationForDeviceCommand:BaseSimulationCommand
    {
        public string DataSourceIdentifier { get; private set; }


        public BaseSimulationForDeviceCommand()
            : base()
        {
            this.AddRequiredOption("d|Device", "Datasource identifier. Id (int), Guid, IdOriginal or Name can be used as identifier.", i => DataSourceIdentifier = i);
        }

        protected sealed override async Task ExecuteAsync(System.Threading.CancellationToken cancellationToken = default)
        {
            // Runs first so that the evaluator, the sampling interval and the start date exist
            // before the subclass produces any values.
            await base.ExecuteAsync(cancellationToken);
            using (var uow = this.UnitOfWorkFactory.CreateUnitOfWork())
            {
                DataSource dataSource = ConsoleHelper.FindObjectByIdentifier<DataSource>(uow, this.DataSourceIdentifier);
                ElrivioInvalidOperationException.ThrowIfNull(dataSource, nameof(dataSource));

                // A device that is found but marked deleted is rejected as if it were absent.
                if (dataSource.IsNullOrDeleted())
                {
                    throw new InvalidOperationException($"Device {dataSource} not found.");
                }

                await ExecuteAsync(dataSource, cancellationToken);

                // Reached only if the subclass call finishes without throwing.
                uow.CommitChanges();
            }
        }
        protected abstract Task ExecuteAsync(DataSource dataSource, System.Threading.CancellationToken cancellationToken = default);
    }
}
