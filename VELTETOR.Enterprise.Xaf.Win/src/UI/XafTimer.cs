using System;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.UI
{
	/// <summary>
	/// The inactivity timer of the main window: when there has been no keyboard or mouse input for the inactivity log-off
	/// time of the general configuration, the user is logged off. Without that time set, nothing is timed.
	/// </summary>
	public static class XafTimer
	{
		private static readonly ActivityFilter _activityFilter = new ActivityFilter();
		private static Timer _timer;
		private static Controller _controller;
		private static TimeSpan _logoffTime;
		private static DateTime _lastActivity;

		public static void Activate(Controller controller)
		{
			Deactivate(_controller);
			TimeSpan? logoffTime;
			using (IObjectSpace objectSpace = controller.Application.CreateObjectSpace(typeof(SystemSetup)))
			{
				logoffTime = SystemSetup.GetGeneralConfiguration((IElrivioDataAccessor)objectSpace).InactivityLogoffTimeAsTimeSpan();
			}
			if (!logoffTime.HasValue || logoffTime.Value <= TimeSpan.Zero)
			{
				return;
			}
			_controller = controller;
			_logoffTime = logoffTime.Value;
			_lastActivity = DateTime.Now;
			Application.AddMessageFilter(_activityFilter);
			_timer = new Timer { Interval = 1000 };
			_timer.Tick += Timer_Tick;
			_timer.Start();
		}

		public static void Deactivate(Controller controller)
		{
			if ((controller == null) || (controller != _controller))
			{
				return;
			}
			Application.RemoveMessageFilter(_activityFilter);
			_timer.Stop();
			_timer.Tick -= Timer_Tick;
			_timer.Dispose();
			_timer = null;
			_controller = null;
		}

		private static void Timer_Tick(object sender, EventArgs e)
		{
			if (DateTime.Now - _lastActivity >= _logoffTime)
			{
				XafApplication application = _controller.Application;
				Deactivate(_controller);
				LogOffTimerExecutor.Execute(application);
			}
		}

		/// <summary>
		/// Notes the time of each keyboard and mouse message the application receives; lets every message through.
		/// </summary>
		private sealed class ActivityFilter : IMessageFilter
		{
			private const int WM_KEYDOWN = 0x0100;
			private const int WM_MOUSEMOVE = 0x0200;
			private const int WM_MOUSEWHEEL = 0x020A;

			public bool PreFilterMessage(ref Message m)
			{
				if (((m.Msg >= WM_KEYDOWN) && (m.Msg <= 0x0109)) || ((m.Msg >= WM_MOUSEMOVE) && (m.Msg <= WM_MOUSEWHEEL)))
				{
					_lastActivity = DateTime.Now;
				}
				return false;
			}
		}
	}
}
