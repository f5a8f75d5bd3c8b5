/*
 * Collects database-update log text in one static buffer, optionally echoes it to the console and
 * always forwards it to the application logger. The buffer and the console flag are shared by
 * every caller in the process and keep their state until ClearMessages runs or a new value is set.
 */
using System;
using System.Text;
using static DevExpress.Persistent.Base.Tracing;
using Microsoft.Extensions.Logging;
using VELTETOR.Utils.Logging;

namespace VELTETOR.Enterprise.Persistent.Impl.DBUpdater
{
    public class DBUpdaterTracing
    {
        public static StringBuilder DBUpdaterMessages { get; } = new();
        public static bool LogToConsole { get; set; }

        public static void ClearMessages()
        {
            DBUpdaterMessages.Clear();
        }

        public static void WriteLine()
        {
            WriteLine(string.Empty);
        }

        public static void WriteLine(string line)
        {
            if (LogToConsole)
            {
                Console.WriteLine(line);
            }

            DBUpdaterMessages.AppendLine(line);
            ElrivioLogger.Get<DBUpdaterTracing>().LogTrace(line);
        }

        /// <summary>
        /// The description goes to the buffer only, not to the console; the formatted exception
        /// report goes to the buffer, and to the console only when LogToConsole is set.
        /// </summary>
        public static void WriteException(Exception e, string? errorDescription)
        {
            ElrivioLogger.Get<DBUpdaterTracing>().LogError(e, "");
            if (!string.IsNullOrEmpty(errorDescription))
            {
                DBUpdaterMessages.AppendLine(errorDescription + ".");
            }

            var report = Tracer.FormatExceptionReport(e);
            if (LogToConsole)
            {
                Console.WriteLine(report);
            }

            DBUpdaterMessages.AppendLine(report);
        }
    }
}
