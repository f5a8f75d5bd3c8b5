/*
 * Replaces the DevExpress Tracing sink with one that forwards each trace call to an Elrivio
 * ILogger under the DX_TRACING section. Warnings go out at Warning level, errors and exceptions at
 * Error, and text, values and string sets at Trace. Every call first checks the static
 * InternalSemaphore switch and then the log level, so a message is only formatted when it will be
 * written. Messages that end up null, empty or whitespace-only are dropped.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Logging;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.Xpo.Logging;

public class ElrivioTracer : Tracing
{
	private ILogger? _logger;

	private ILogger Logger
	{
		// The logger is fetched on first use and kept in _logger for later calls.
		get { return _logger ?? (_logger = ElrivioLogger.Get<ElrivioTracer>()); }
	}

	public override void LogWarning(string text, params object[] args)
	{
		if (!InternalSemaphore)
			return;

		if (Logger.IsEnabled(LogLevel.Warning))
		{
			var message = GetMessage(text, args);

			if (message is not null)
			{
				Logger.LogWarning(ElrivioLogSections.DX_TRACING, message!);
			}
		}
	}

	public override void LogError(string text, params object[] args)
	{
		if (!InternalSemaphore)
			return;

		if (Logger.IsEnabled(LogLevel.Error))
		{
			var message = GetMessage(text, args);

			if (message is not null)
			{
				Logger.LogError(ElrivioLogSections.DX_TRACING, message!);
			}
		}
	}

	public override void LogError(Exception exception)
	{
		if (!InternalSemaphore)
			return;

		if (Logger.IsEnabled(LogLevel.Error))
		{
			// The exception is logged with an empty message text, so the exception itself carries
			// the content.
			Logger.LogError(ElrivioLogSections.DX_TRACING, exception, "");
		}
	}

	public override void LogSetOfStrings(params string[] args)
	{
		if (!InternalSemaphore)
			return;

		if (Logger.IsEnabled(LogLevel.Trace))
		{
			string? message = GetMessage(args.Cast<object>().ToArray());

			if (message is not null)
			{
				Logger.LogTrace(ElrivioLogSections.DX_TRACING, message);
			}
		}
	}

	public override void LogValue(string valueName, object objectValue)
	{
		if (!InternalSemaphore)
			return;

		if (Logger.IsEnabled(LogLevel.Trace))
		{
			string? message = GetDefaultMessageWithParam(valueName, objectValue);

			if (message is not null)
			{
				Logger.LogTrace(ElrivioLogSections.DX_TRACING, message);
			}
		}
	}

	public override void LogText(string text, params object[] args)
	{
		if (!InternalSemaphore)
			return;

		if (Logger.IsEnabled(LogLevel.Trace))
		{
			string? message = GetMessage(text, args);

			if (message is not null)
			{
				Logger.LogTrace(ElrivioLogSections.DX_TRACING, message);
			}
		}
	}

	public override void LogVerboseText(string text, params object[] args)
	{
		if (!InternalSemaphore)
			return;

		if (Logger.IsEnabled(LogLevel.Trace))
		{
			string? message = GetMessage(text, args);

			if (message is not null)
			{
				Logger.LogTrace(ElrivioLogSections.DX_TRACING, message);
			}
		}
	}

	public override void LogVerboseError(Exception exception)
	{
		if (!InternalSemaphore)
			return;

		if (Logger.IsEnabled(LogLevel.Error))
		{
			Logger.LogError(ElrivioLogSections.DX_TRACING, exception, "");
		}
	}

	private string? GetMessage(params object[] args)
	{
		return (ArgsToString(args)).TrimToNull();
	}

	private string? GetMessage(string text, params object[] args)
	{
		// With no args the text is used as is, so braces in it are never read as format
		// placeholders.
		if (args is null || args.Length == 0)
		{
			return text.TrimToNull();
		}

		try
		{
			return (string.Format(text, args)).TrimToNull();
		}
		catch
		{
			// A format error is swallowed, and the args are appended instead: "Load {2}" with args
			// 1 and 2 becomes "Load {2}:(1,2)".
			return (GetDefaultMessageWithParam(text, ArgsToString(args))).TrimToNull();
		}
	}

	private string? GetDefaultMessageWithParam(string text, object? param)
	{
		if (param is null)
		{
			return text;
		}

		// A non-null param follows a colon in parentheses: value name "Count" with 5 gives
		// "Count:(5)".
		return $"{text}:({param})";
	}

	private string? ArgsToString(object[] args)
	{
		if (args.Length == 0)
			return null;

		// Null entries are skipped, and if all entries are null the result is null, which callers
		// treat as nothing to log.
		if (!args!.Any(i => i is not null))
			return null;

		var objs = args!.Where(i => i is not null).Select(i => i.ToString()).ToArray();

		return string.Join(",", objs);
	}

	/// <summary>
	/// Static, so one switch turns forwarding off or on for every ElrivioTracer at once. It starts
	/// as true.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static bool InternalSemaphore
	{
		get;
		set;
	} = true;
}
