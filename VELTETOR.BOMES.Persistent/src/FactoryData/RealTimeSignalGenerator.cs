/*
 * Generates signal values live from an expression and forwards them one at a time to a
 * SignalForwarder running on a monitoring board. RealTimeGenerationSetup names the forwarder, the
 * expression, the pacing and the stop conditions, and carries an optional log callback. StartAsync
 * resolves the forwarder and starts its board. It then loops through evaluate, forward, notify,
 * log, stop check and wait until DateEnd or MaxValueCount ends the run.
 */
using DevExpress.Data.Filtering.Helpers;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.FactoryData;

public class RealTimeGenerationSetup
{
	public int SignalStorageId { get; set; }
	public string? SignalForwarderIdOriginal { get; set; }
	public string SignalExpression { get; set; }
	public TimeSpan SamplingRate { get; set; } = TimeSpan.FromHours(1);
	public DateTime? DateEnd { get; set; }
	public int? MaxValueCount { get; set; }

	public Action<string>? LogAction { get; set; }

	//Method to log the text, optionally with a prefix
	public void Log(string text, string? prefix = null)
	{
		if(this.LogAction != null)
		{
			var finalText = "";
			if(string.IsNullOrWhiteSpace(prefix) == false)
			{
				finalText = $"{prefix}: {text}";
			}
			else
			{
				finalText = text;
			}
			LogAction?.Invoke(finalText);
		}
	}

	public bool ProcessSignalTransformations { get; set; } = true;
}

public class RealTimeSignalGenerator : SignalGenerator
{
	public RealTimeSignalGenerator(IUnitOfWorkFactory unitOfWorkFactory, RealTimeGenerationSetup signalSetup) : base(unitOfWorkFactory)
	{
		if (signalSetup is null)
			throw new ArgumentNullException(nameof(signalSetup), "Argument '" + nameof(signalSetup) + "' can not be NULL.");


		this.SignalSetup = signalSetup;
	}

	public RealTimeGenerationSetup SignalSetup { get; }
	public Action<GeneratedSignalValue>? AfterSignalValueForwardedAction { get; set; }

	public async Task StartAsync()
	{

		var dateStart = DateTime.Now;
		var index = 0;
		using (IElrivioSession uow = this.UnitOfWorkFactory.CreateSession())
		{
			ExpressionEvaluator eval = new ExpressionEvaluator(this.PropertyCollection, this.SignalSetup.SignalExpression);

			var signalStorage = default(SignalForwarder);
			// The forwarder is looked up by key when SignalStorageId is positive. If that yields
			// nothing or a deleted object, it is searched by IdOriginal when one is given.
			if (this.SignalSetup.SignalStorageId > 0)
			{
				signalStorage = await uow.GetObjectByKeyAsync<SignalForwarder>(this.SignalSetup.SignalStorageId);
			}

			if (signalStorage.IsNullOrDeleted() && string.IsNullOrWhiteSpace(this.SignalSetup.SignalForwarderIdOriginal) == false)
			{
				signalStorage = new ElrivioXPQuery<SignalForwarder>(uow).FirstOrDefault(i => i.IdOriginal == this.SignalSetup.SignalForwarderIdOriginal);
			}

			// The board is started for the resolved forwarder. The loop then uses the instance
			// returned by the running board, not the one loaded from the session.
			var result = await MonitoringBoardRunner.Instance.StartMonitoringBoardAsync(signalStorage);
			signalStorage = result.GetProcessingNode<SignalForwarder>(signalStorage);

			while (true)
			{
				GeneratedSignalValue value = new GeneratedSignalValue();
				// DateStart stays fixed for the whole run, while Timestamp is taken anew for every
				// value.
				value.DateStart = dateStart;
				value.Timestamp = DateTimeProvider.Now;
				value.Value = Convert.ToDouble(eval.Evaluate(value));
				await signalStorage.ForwardAsync(value.Value, value.Timestamp);

				if (this.AfterSignalValueForwardedAction != null)
				{
					this.AfterSignalValueForwardedAction(value);
				}

				this.SignalSetup.Log($"Signal({signalStorage.Code}) >> {value.Value} >> DM:{value.Timestamp.ToString("hh:mm:ss.FFF")}");
				index++;
				// Stop checks run after forwarding, so a value is sent before any stop condition
				// is checked. Example: MaxValueCount 3 forwards three values and breaks after the
				// third without waiting.
				if (this.SignalSetup.DateEnd.HasValue && this.SignalSetup.DateEnd <= DateTimeProvider.Now)
				{
					break;
				}

				if (this.SignalSetup.MaxValueCount.HasValue && this.SignalSetup.MaxValueCount <= index)
				{
					break;
				}

				// A zero or negative SamplingRate skips the wait, so values follow each other
				// immediately.
				if (this.SignalSetup.SamplingRate.TotalMilliseconds > 0)
				{
					await Task.Delay((int)this.SignalSetup.SamplingRate.TotalMilliseconds);
				}
			}
		}
	}
}
