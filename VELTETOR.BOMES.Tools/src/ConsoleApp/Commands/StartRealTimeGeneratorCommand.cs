/*
 * Starts a real-time signal generator for one processing node and keeps the command running until
 * the generator's StartAsync task completes. The signal option is resolved to a ProcessingNode in
 * a short unit of work, and only its Id goes into the setup. The setup also carries the
 * expression, the sampling rate, the transformation flag and a log callback that writes each
 * message to the console.
 */
using System.Threading.Tasks;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.UniversalConsole.Commands;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Logging;
using System;
using System.Threading;

namespace VELTETOR.BOMES.Tools.ConsoleApp.Commands;

public class StartRealTimeGeneratorCommand : DataLayerCommand
{
    public string? SignalIdentifier { get; private set; }
    /// <summary>
    /// Measured in seconds. It is 0 when the option is omitted, and TimeSpan.FromSeconds then
    /// yields TimeSpan.Zero.
    /// </summary>
    public float SamplingRate { get; private set; }
    public bool ProcessSignalTransformations { get; private set; }
    public string SignalExpression { get; private set; } = "ToFloat(Sin(DateDiffSecond(DateStart, Timestamp)))";

    public StartRealTimeGeneratorCommand()
    {
        AddRequiredOption("s|Signal", "Signal identifier. Id (int), Guid, IdOriginal or Name can be used as identifier.", i => SignalIdentifier = i);
        AddOption("se|SignalExpression", $"Function/expression to be evaluated as digital singal. Values greater than zero are evaluated as 1. Values lesser or equal zero are evaluated as 0. If not provided, a simple SINE() periodic function is applied.", i => SignalExpression = i);
        // float.Parse follows the current culture, so a value such as "0.5" may have to be written
        // "0,5" on some locales.
        AddOption("sr|SamplingRate", $"Sampling rate in seconds.", i => SamplingRate = float.Parse(i));
        AddOption<bool>("pst|ProcessSignalTransformations", $"All signal transformations are executed after each generater value.", i => ProcessSignalTransformations = i);
    }

    public override string Description => "Generuje hodnoty signálu dle zadaných parametrů";

    protected override async Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        int signalStorageId;
        using (IElrivioUnitOfWork unitOfWork = UnitOfWorkFactory.CreateUnitOfWork())
        {
            // Uses the same Guid, key, Code, IdOriginal and Name sequence as the other lookup
            // commands.
            var metric = unitOfWork.FindObjectByIdentifier<ProcessingNode>(SignalIdentifier!);

            if (metric.IsNullOrDeleted())
            {
                throw new ArgumentException("ProcessingNode identified by [" + SignalIdentifier + "] was not found.");
            }

            // Only the Id is taken out, because the node object belongs to the unit of work
            // disposed below.
            signalStorageId = metric.Id;
        }


        var realTimeSignalGenerationSetup = new RealTimeGenerationSetup()
        {
            ProcessSignalTransformations = ProcessSignalTransformations,
            SignalExpression = SignalExpression,
            SignalStorageId = signalStorageId,
            SamplingRate = TimeSpan.FromSeconds(SamplingRate),
            LogAction = new Action<string>((i) => { Application.WriteInfoLine(i); })
        };
        // This is awaited, so the command lasts as long as the generator runs.
        await new RealTimeSignalGenerator(UnitOfWorkFactory, realTimeSignalGenerationSetup).StartAsync();
    }
}
