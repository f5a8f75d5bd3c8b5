/*
 * Holds one job definition read as plain data and turns it into an ElrivioJobDetail for the
 * scheduler. NeedToReschedule compares two snapshots of the same job to decide whether it must be
 * scheduled again, and Triggers keeps its triggers by key. ToJobDetail resolves JobType through a
 * caller-supplied name-to-type map and copies Parameters into the job data map.
 */
using VELTETOR.TaskServer.Jobs;
using Quartz;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace VELTETOR.Enterprise.TaskServer.Impl.Core {

	public class InMemoryDatabaseJobDetail {

		private JobKey _jobKey;

		public string JobName { get; set; }

		public string JobType { get; set; }

		public string Parameters { get; set; }

		public bool StatisticsEnabled { get; set; }

		public bool ExecuteOnStartup { get; set; }

		/// <summary>
		/// The key is built from JobType on first call and cached, so changing JobType afterwards
		/// does not change the key.
		/// </summary>
		public JobKey GetJobKey() {
			if (_jobKey == null) {
				_jobKey = new JobKey(JobType);
			}
			return _jobKey;
		}

		public Dictionary<TriggerKey, InMemoryJobTrigger> Triggers { get; } = new Dictionary<TriggerKey, InMemoryJobTrigger>(10);

		/// <summary>
		/// Only these four values are compared; a change to ExecuteOnStartup or to Triggers alone
		/// returns false.
		/// </summary>
		public bool NeedToReschedule(InMemoryDatabaseJobDetail job) {
			return job.StatisticsEnabled != this.StatisticsEnabled
				||
				job.JobName != this.JobName
				||
				job.Parameters != this.Parameters
				||
				job.JobType != this.JobType;
		}
		public ElrivioJobDetail ToJobDetail(Dictionary<string, Type> allJobTypes) {
			var jobDetail = new ElrivioJobDetail() {
				JobName = GetJobKey().Name,
				Description = null,
				Durable = true,
				JobGroup = null,
				RequestsRecovery = false,
			};

			if (!string.IsNullOrWhiteSpace(this.JobType)) {
				if (allJobTypes.TryGetValue(this.JobType, out var jobType)) {
					jobDetail.JobType = jobType;
					// The job name starts as JobType and is replaced here by the resolved CLR
					// type's short name.
					jobDetail.JobName = jobType.Name;
				}
				else {
					throw new InvalidOperationException("QuartzJobType with the name '" + this.JobType + "' was not found in the allJobTypes dictionary!");
				}
			}

			string jsonContent = this.Parameters;
			// A missing brace is added on each side, so "a":1 becomes {"a":1}; text that parses to
			// something other than an object fails the JsonObject cast.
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
					// Each value is stored as its text form, so nested objects become JSON text
					// and null stays null.
					jobDetail.JobDataMap[kv.Key] = kv.Value?.ToString();
				}
			}
			return jobDetail;
		}
	}

}
