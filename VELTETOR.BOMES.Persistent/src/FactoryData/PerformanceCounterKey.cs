/*
 * Builds a pipe-joined key from the category, counter, instance and machine names, writing an
 * empty segment for each null name, so all nulls give |||.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData
{
	public class PerformanceCounterKey
	{
		private const string SEPARATOR = "|";

		public string CategoryName { get; set; }
		public string CounterName { get; set; }
		public string InstanceName { get; set; }
		public string MachineName { get; set; }

		public override string ToString()
		{
			return $"{CategoryName ?? ""}{SEPARATOR}{CounterName ?? ""}{SEPARATOR}{InstanceName ?? ""}{SEPARATOR}{MachineName ?? ""}";
		}
	}
}
