/*
 * Holds one trigger definition as plain data and converts it into an ElrivioTrigger for a given
 * job. NeedToReschedule compares two snapshots to decide whether the trigger must be replaced.
 * ToElrivioTrigger chooses a simple or a cron trigger from TriggerType, puts it in a group named
 * after the job, and copies Parameters into the trigger's job data map with the same
 * brace-wrapping as the job detail.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.TaskServer.Triggers;
using Quartz;
using Quartz.Util;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace VELTETOR.Enterprise.TaskServer.Impl.Core {
	public class InMemoryJobTrigger {

		private TriggerKey _triggerKey;

		public string CalendarName { get; set; }

		public string TriggerName { get; set; }

		public int Priority { get; set; }

		public string Parameters { get; set; }

		public string CronExpression { get; set; }

		public int RepeatCount { get; set; }

		public TimeSpan RepeatInterval { get; set; }

		/// <summary>
		/// Write-only input in hours, so 1.5 sets RepeatInterval to 90 minutes.
		/// </summary>
		public double RepeatIntervalDoubleSetter { set => RepeatInterval = TimeSpan.FromHours(value); }

		public TaskJobTriggerType TriggerType { get; set; }

		public string Code { get; set; }

		/// <summary>
		/// Built from TriggerName on first call and cached, so a later rename does not change the
		/// key.
		/// </summary>
		public TriggerKey GetTriggerKey() {
			if (_triggerKey == null) {
				_triggerKey = new TriggerKey(this.TriggerName);
			}
			return _triggerKey;
		}

		/// <summary>
		/// Code is not compared, so a trigger differing only in Code is not rescheduled.
		/// </summary>
		public bool NeedToReschedule(InMemoryJobTrigger trigger) {
			return trigger.CalendarName != this.CalendarName
				||
				trigger.TriggerName != this.TriggerName
				||
				trigger.Parameters != this.Parameters
				||
				trigger.Priority != this.Priority
				||
				trigger.CronExpression != this.CronExpression
				||
				trigger.RepeatCount != this.RepeatCount
				||
				trigger.RepeatInterval != this.RepeatInterval
				||
				trigger.TriggerType != this.TriggerType;
		}

		public ElrivioTrigger ToElrivioTrigger(JobKey jobKey) {
			ElrivioTrigger elrivioTrigger = null;

			// Only Simple gives a repeating trigger; every other trigger type becomes a cron
			// trigger, and RepeatCount and RepeatInterval are then ignored.
			if (this.TriggerType == TaskJobTriggerType.Simple) {
				elrivioTrigger = new ElrivioSimpleTrigger() {
					RepeatCount = RepeatCount,
					RepeatInterval = RepeatInterval
				};
			}
			else {
				elrivioTrigger = new ElrivioCronTrigger {
					CronExpression = this.CronExpression
				};
			}

			elrivioTrigger.CalendarName = this.CalendarName;
			elrivioTrigger.Description = null;
			// Start is taken at conversion time, so a rebuilt trigger starts counting from when it
			// is rebuilt.
			elrivioTrigger.StartTimeUtc = DateTimeOffset.UtcNow;
			elrivioTrigger.EndTimeUtc = null;
			elrivioTrigger.Priority = this.Priority;
			// Triggers are grouped by the job key's name, tying each trigger's group to its job.
			elrivioTrigger.TriggerGroup = jobKey.Name;
			elrivioTrigger.TriggerName = this.TriggerName;

			string jsonContent = this.Parameters;
			if (!string.IsNullOrWhiteSpace(jsonContent)) {
				//if the value is a simple string (not a valid json) we want to add a { and } at the beginning and end of the string so it is parsed to a json object
				if (!jsonContent.StartsWith('{')) {
					jsonContent = "{" + jsonContent;
				}
				if (!jsonContent.EndsWith('}')) {
					jsonContent = jsonContent + "}";
				}

				var json = (JsonObject)JsonNode.Parse(jsonContent);
				foreach (var kv in json) {
					elrivioTrigger.JobDataMap[kv.Key] = kv.Value?.ToString();
				}
			}
			return elrivioTrigger;
		}
	}
}
