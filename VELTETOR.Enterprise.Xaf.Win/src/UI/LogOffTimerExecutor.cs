using DevExpress.ExpressApp;

namespace VELTETOR.Enterprise.Xaf.Win.UI
{
	/// <summary>
	/// Logs the user off when the inactivity time has run out. While it does, the main window closes without the
	/// exit question; the main window controller resets <see cref="IsLoggingOff"/> when it sees it.
	/// </summary>
	public static class LogOffTimerExecutor
	{
		public static bool IsLoggingOff { get; set; }

		public static void Execute(XafApplication application)
		{
			IsLoggingOff = true;
			application.LogOff();
		}
	}
}
