/*
 * Generates a batch of metric values over a fixed time range from an expression and writes them to
 * the metric's storage. BatchSignalGenerationSetup holds the metric id, the expression, the
 * sampling step and the range. GenerateSignalValues evaluates the expression once per step. It
 * then synchronously runs the optional delete of existing values in the generated range, and only
 * after that the push of the new values, so the delete cannot remove what was just generated.
 */
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using VELTETOR.BOMES.Persistent.FactoryData.Storage;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.FactoryData;

public class BatchSignalGenerationSetup
{
	public int MetricId { get; set; }
	public string SignalExpression { get; set; }
	/// <summary>
	/// Step between generated timestamps; defaults to one hour.
	/// </summary>
	public TimeSpan SamplingRate { get; set; } = TimeSpan.FromHours(1);
	public DateTime DateStart { get; set; }
	/// <summary>
	/// When null, generation runs up to DateTimeProvider.Now at the time of the call.
	/// </summary>
	public DateTime? DateEnd { get; set; }
	/// <summary>
	/// If true, all the existing metrics values between (from, to) are deleted. This action will be done before the generated values are saved.
	/// </summary>
	public bool ForceDelete { get; set; } = false;
}

public class BatchSignalGenerator : SignalGenerator
{
	public BatchSignalGenerator(IUnitOfWorkFactory unitOfWorkFactory, BatchSignalGenerationSetup signalSetup) : base(unitOfWorkFactory)
	{
		if (signalSetup is null)
			throw new ArgumentNullException(nameof(signalSetup), "Argument '" + nameof(signalSetup) +"' can not be NULL.");


		this.SignalSetup = signalSetup;
	}

	public BatchSignalGenerationSetup SignalSetup { get; }

	public void GenerateSignalValues()
	{
		DateTime from = this.SignalSetup.DateStart;
		DateTime to = this.SignalSetup.DateEnd ?? DateTimeProvider.Now;
		var values = new List<GeneratedSignalValue>();

		// Timestamps start at DateStart and advance by SamplingRate while they stay below the end.
		// The do-while yields at least one value even when DateStart is not before the end.
		// Example: start 00:00, end 03:00 and a one-hour step give 00:00, 01:00 and 02:00, since
		// 03:00 is not below the end.
		DateTime date = this.SignalSetup.DateStart;
		do
		{
			GeneratedSignalValue value = new GeneratedSignalValue();
			// Every value carries the setup's DateStart plus its own Timestamp, and the expression
			// reads these properties through PropertyCollection.
			value.DateStart = this.SignalSetup.DateStart;
			value.Timestamp = date;
			ExpressionEvaluator eval = new ExpressionEvaluator(this.PropertyCollection, this.SignalSetup.SignalExpression);
			object val = eval.Evaluate(value);
			// The expression's number (a float from ToFloat, a double or an int) is converted to double.
			value.Value = Convert.ToDouble(val);
			values.Add(value);
			date = date.Add(this.SignalSetup.SamplingRate);
		} while (date < to);

		//DELETE Alle the existing signals in the given period
		TaskUtils.ToSynchronousTask(async () => await DeleteExistingSignalValuesAsync(values)).Wait();

		//INSERT the new signal values in the given period
		TaskUtils.ToSynchronousTask(async () => await SaveSignalValuesAsync(values)).Wait();
	}

	private async Task DeleteExistingSignalValuesAsync(List<GeneratedSignalValue> values)
	{
		// Runs only when ForceDelete is set. The deleted range for the configured metric runs from
		// the smallest to the largest generated timestamp, both inclusive.
		if (this.SignalSetup.ForceDelete)
		{

			var from = values.Min(i => i.Timestamp);
			var to = values.Max(i => i.Timestamp);

			int recordsToExecute;
			using (IElrivioUnitOfWork uow = this.UnitOfWorkFactory.CreateUnitOfWork())
			{
				// The matching rows are counted first, and the count becomes RecordsAffected of
				// the DeleteStatement. That statement is run directly on the data layer, so the
				// rows are removed without being loaded as objects.
				recordsToExecute = await uow.Query<MetricValue>().Where(i => i.Metric.Id == this.SignalSetup.MetricId && i.Timestamp >= from && i.Timestamp <= to).CountAsync();
				var opMetricId = new QueryOperand(nameof(MetricValue.Metric), null, DBColumnType.Int32);
				var opMetricIdValue = new OperandValue(this.SignalSetup.MetricId);
				var boMetricEquals = new BinaryOperator(opMetricId, opMetricIdValue, BinaryOperatorType.Equal);

				var opTimestampFrom = new QueryOperand(nameof(MetricValue.Timestamp), null, DBColumnType.DateTime);
				// The range bounds are converted to UTC for the delete criterion.
				var opTimestampFromValue = new OperandValue(from.ToUniversalTime());
				var boTimestampGE = new BinaryOperator(opTimestampFrom, opTimestampFromValue, BinaryOperatorType.GreaterOrEqual);

				var opTimestampTo = new QueryOperand(nameof(MetricValue.Timestamp), null, DBColumnType.DateTime);
				var opTimestampToValue = new OperandValue(to.ToUniversalTime());
				var boTimestampLE = new BinaryOperator(opTimestampTo, opTimestampToValue, BinaryOperatorType.LessOrEqual);
				var runCommand = new DeleteStatement(uow.GetClassInfo<MetricValue>().Table, uow.GetClassInfo<MetricValue>().TableName)
				{
					RecordsAffected = recordsToExecute,
					Condition = CriteriaOperator.And(boMetricEquals, boTimestampGE, boTimestampLE)
				};

				await uow.DataLayer.ModifyDataAsync(runCommand);
			}
		}
	}

	private async Task SaveSignalValuesAsync(List<GeneratedSignalValue> values)
	{
		var _processingDiagnostics = default(IBoardDiagnostics);
		var _outputPusher = default(IOutputPusher);

		// The MetricStorage instance is refreshed before the push. The values are then sorted and
		// pushed through a SignalStorageExecutor for the configured metric, with default
		// diagnostics and output pusher.
		MetricStorage.UpdateInstanceWhenNeeded(this.UnitOfWorkFactory);
		using (IElrivioSession uow = this.UnitOfWorkFactory.CreateSession())
		{
			var simpleSortedList = values.ToSortedList();
			var signalStorage = new SignalStorageExecutor(this.SignalSetup.MetricId);
			await signalStorage.PushAsync(simpleSortedList, _processingDiagnostics, _outputPusher);
		}
	}
}
