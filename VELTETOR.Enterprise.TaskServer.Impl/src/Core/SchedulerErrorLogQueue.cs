/*
 * Writes scheduler error messages to the log, each distinct text at most once per calendar day.
 * The message set is cleared when DateTimeProvider.Today changes, and the logger is fetched lazily
 * on first use. All work runs under one lock, so callers on several threads share the same set.
 */
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.TaskServer.Impl.Core {
	
	public static class SchedulerErrorLogQueue {

		private static DateTime _currentDay = DateTimeProvider.Today;

		private static readonly object _lock = new object();
		
		private static HashSet<string> _messagesInCurrentDay = new HashSet<string>(100);

		private static ILogger _logger = null;

		public static void Enqueue(string message, Exception? ex = null) {
			lock(_lock) {
				if(_logger == null) {
					_logger = ElrivioLogger.Get(typeof(SchedulerErrorLogQueue));
				}

				if (_currentDay != DateTimeProvider.Today) {
					_currentDay = DateTimeProvider.Today;
					_messagesInCurrentDay.Clear();
				}
				if (ex != null) {
					// The exception message is part of the dedup key, so the same text with a
					// different exception is logged again.
					message = message + Environment.NewLine + "Exception:" + ex.Message;
				}
				// Add returns false for a text already seen today, which suppresses the repeat.
				if (_messagesInCurrentDay.Add(message)) {

					_logger.LogError(ex, message);
				}
			}
		}
	}
}
