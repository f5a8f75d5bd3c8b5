/*
 * Per-run information about a job and the trigger code that started it; statistics are on unless
 * set otherwise.
 */
namespace VELTETOR.Enterprise.TaskServer.Impl.Core {
	public class JobDataMapInfo {

		public string JobName { get; set; }

		public Type JobType { get; set; }

		public string TriggerCode { get; set; }

		public bool StatisticsEnabled { get; set; } = true;

		public long? TaskJobExecutionId { get; set; }

		public int? TaskJobStatusId { get; set; }
	}
}
