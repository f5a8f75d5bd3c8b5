/*
 * Adds a Database target to logger configuration that registers a database log sink for the given
 * level.
 */
using VELTETOR.Enterprise.Persistent.Impl.Logging;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise
{
	public static class ElrivioLoggingExtension
	{
		public static void Database(this LoggerTargets targets, LogLevel level)
		{
			targets.Builder.AddLogSink(new DatabaseLogSink(level));
		}
	}
}
