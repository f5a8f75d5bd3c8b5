using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.Xpo.Logging;

/// <summary>
/// Connects the DevExpress tracing to the application's logging.
/// </summary>
public static class ElrivioLoggerXpoExtension
{
	/// <summary>
	/// Replaces the framework tracer with <see cref="ElrivioTracer"/>, so traced lines go to the
	/// DX_TRACING log section. Calling it again keeps the tracer already installed.
	/// </summary>
	public static void RedirectXpoTracingToElrivioLogger()
	{
		if (Tracing.Tracer is not ElrivioTracer)
		{
			Tracing.Tracer = new ElrivioTracer();
		}
	}
}
