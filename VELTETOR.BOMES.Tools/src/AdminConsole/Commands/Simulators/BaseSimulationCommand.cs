/*
 * Holds the settings that the simulator commands share: a signal expression, a sampling rate in
 * seconds and a transformation flag, each settable from the command line. ExecuteAsync must run
 * before any value is produced. It compiles the expression against GeneratedSignalValue's
 * properties, converts the rate to milliseconds and records the start time. Subclasses then call
 * CreateSignalValue once for each sample.
 */
using DevExpress.Data.Filtering.Helpers;
using VELTETOR.Enterprise.UniversalConsole.Commands;
using VELTETOR.Utils;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;

namespace VELTETOR.BOMES.Tools.AdminConsole.Commands.Simulators
{
    public abstract class BaseSimulationCommand: DataLayerCommand
    {
        /// <summary>
        /// By default this is the sine of the whole seconds elapsed since the start, so values
        /// swing between -1 and 1 with a period of about 6.3 seconds.
        /// </summary>
        public string SignalExpression { get; private set; } = "ToFloat(Sin(DateDiffSecond(DateStart, Timestamp)))";
        public float SamplingRate { get; private set; } = 1f;
        public bool ProcessSignalTransformations { get; private set; }


        protected ExpressionEvaluator ExpressionEvaluator { get; private set; }
        protected int SamplingRateMilliseconds { get; private set; }
        protected DateTime StartDate { get; private set; }
        /// <summary>
        /// Describes GeneratedSignalValue's properties, so the expression can refer to them by
        /// name, for example DateStart and Timestamp.
        /// </summary>
        protected PropertyDescriptorCollection PropertyCollection { get; private set; } = TypeDescriptor.GetProperties(typeof(GeneratedSignalValue));


        public BaseSimulationCommand()
        {
            this.AddOption("se|SignalExpression", "Function/expression to be evaluated as digital singal. Values greater than zero are evaluated as 1. Values lesser or equal zero are evaluated as 0. If not provided, a simple SINE() periodic function is applied.",
                           i => SignalExpression = i);

            this.AddOption("sr|SamplingRate", "Sampling rate in seconds.",
                           i => SamplingRate = float.Parse(i));

            this.AddOption<bool>("pst|ProcessSignalTransformations", "All signal transformations are executed after each generater value.",
                                i=>ProcessSignalTransformations = i);
        }

        protected override Task ExecuteAsync(System.Threading.CancellationToken cancellationToken = default)
        {
            this.ExpressionEvaluator = new ExpressionEvaluator(this.PropertyCollection, SignalExpression);
            // The cast truncates toward zero: 0.5 s gives 500 ms, 1.25 s gives 1250 ms, and 0.0004
            // s gives 0.
            this.SamplingRateMilliseconds = (int)(SamplingRate * 1000);
            this.StartDate = DateTime.Now;
            return Task.CompletedTask;
        }

        protected virtual GeneratedSignalValue CreateSignalValue(DateTime startDate, ExpressionEvaluator eval)
        {
            GeneratedSignalValue model = new GeneratedSignalValue()
            {
                DateStart = startDate,
                Timestamp = DateTimeProvider.Now
            };
            // The expression is evaluated against the model itself, so Timestamp is this sample's
            // time and DateStart is the run's start. The result is turned into text and then
            // parsed back as a double.
            model.Value = double.Parse(eval.Evaluate(model).ToString());

            return model;
        }
    }
}
