// Stands in for DevExpress.Data.Utils' SafeEnvironment and SafeProcess, written from this project's callers: 027's
// application updater names the running process to the updater it starts.
using System.Diagnostics;

namespace DevExpress.Data.Utils
{
    public static class SafeEnvironment
    {
        public static int ProcessId
        {
            get
            {
                using var process = Process.GetCurrentProcess();
                return process.Id;
            }
        }

        public static string ProcessName
        {
            get
            {
                using var process = Process.GetCurrentProcess();
                return process.ProcessName;
            }
        }
    }

    public static class SafeProcess
    {
        /// <summary>Starts the program with the arguments.</summary>
        public static Process Start(string fileName, string arguments) => Process.Start(fileName, arguments);
    }
}
