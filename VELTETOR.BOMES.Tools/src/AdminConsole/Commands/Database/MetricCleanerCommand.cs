/*
 * Reads an optional signal ID from the command line, then runs MetricCleaner.CleanOlderValuesAsync
 * either across all signals or for that one signal.
 */
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise.UniversalConsole.Commands;
using System;

namespace VELTETOR.BOMES.Tools.AdminConsole.Commands.Database;

public class MetricCleanerCommand : DataLayerCommand
{
    public override string Description => "Signal cleaner";

    public int SignalId { get; private set; }

    public MetricCleanerCommand()
    {
        // Convert.ToInt32 throws on a non-numeric value such as "abc"; without the option SignalId
        // keeps its default of 0.
        AddOption("sId|SignalId", "Signal ID (default is 0 - clean all signals).", i => { SignalId = Convert.ToInt32(i); });
    }

    protected override async Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        // The cleaner pauses 250 ms between its delete batches.
        var cleaner = new MetricCleaner(
            unitOfWorkFactory: UnitOfWorkFactory,
            databasePauseTimeInMilliseconds: 250);

        // 0 doubles as the "all signals" marker, so a signal whose ID is 0 cannot be cleaned on
        // its own.
        if (SignalId == 0)
        {
            await cleaner
                .CleanOlderValuesAsync(cancellationToken)
                .ConfigureAwait(false);
        }
        else
        {
            await cleaner
                .CleanOlderValuesAsync(SignalId, cancellationToken)
                .ConfigureAwait(false);
        }
    }
}
