/*
 * Generates stored signal values for one metric in a batch. The signal option is resolved to a
 * metric in a short-lived unit of work, and only its Id leaves that scope. The setup is then
 * filled with the start date, expression, sampling rate and ForceDelete flag, and a
 * BatchSignalGenerator built on the same unit-of-work factory runs it. By default, the expression
 * is the sine of the seconds elapsed since DateStart.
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
using VELTETOR.Utils;
using System;
using System.Threading;

namespace VELTETOR.BOMES.Tools.ConsoleApp.Commands;

public class GenerateSignalValuesCommand : DataLayerCommand
{
    public bool ForceDelete { get; private set; }
    public string? SignalIdentifier { get; private set; }
    public DateTime DateStart { get; private set; }
    public TimeSpan SamplingRate { get; private set; } = TimeSpan.FromHours(1);
    public string SignalExpression { get; private set; } = "ToFloat(Sin(DateDiffSecond(DateStart, Timestamp)))";

    public GenerateSignalValuesCommand()
    {
        AddRequiredOption("s|Signal", "Signal identifier. Id (int), Guid, IdOriginal, Code or Title can be used as identifier.", i => SignalIdentifier = i);
        AddRequiredOption<DateTime>("ds|DateStart", "Point in time where singal value generation starts.", i => DateStart= i);
        AddOption("se|SignalExpression", $"Function/expression to be evaluated as digital singal. Values greater than zero are evaluated as 1. Values lesser or equal zero are evaluated as 0. If not provided, a simple SINE() periodic function is applied.", i => SignalExpression = i);
        // When this option is not given, SamplingRate stays one hour, the default of the generation setup.
        AddOption<TimeSpan>("sr|SamplingRate", "TODO", i => SamplingRate = i);
        // Unlike the other options, the flag is bound through the property name rather than
        // through a setter lambda.
        AddFlag("fd|ForceDelete", $"If applied, all existing SignalValues are removed before generating new ones.", nameof(ForceDelete));
    }

    public override string Description => "Generuje hodnoty signálu dle zadaných parametrů";

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        BatchSignalGenerationSetup signalGenerationSetup = new BatchSignalGenerationSetup(); 
        using (IElrivioUnitOfWork unitOfWork = UnitOfWorkFactory.CreateUnitOfWork())
        {
            // Tries Guid, then integer key, then Code, IdOriginal and Name. For example, "42"
            // fails Guid parsing, is looked up as key 42, and is only then tried as Code.
            Metric? metric = unitOfWork.FindObjectByIdentifier<Metric>(SignalIdentifier!);

            // A missing or deleted metric stops the command before anything is generated.
            if (metric.IsNullOrDeleted())
            {
                throw new ArgumentException("Signal identified by [" + SignalIdentifier + "] not found.");
            }

            // Only the Id is kept because the metric object belongs to the unit of work disposed
            // at the end of this block.
            signalGenerationSetup.MetricId = metric.Id;
        }

        signalGenerationSetup.DateStart = DateStart;
        signalGenerationSetup.ForceDelete = ForceDelete;
        signalGenerationSetup.SignalExpression = SignalExpression;
        signalGenerationSetup.SamplingRate = SamplingRate;
        
        // Generation runs synchronously, and a completed task is returned only after it has
        // finished.
        new BatchSignalGenerator(UnitOfWorkFactory, signalGenerationSetup).GenerateSignalValues();

        return Task.CompletedTask;
    }
}
