/*
 * Appends timestamped info lines to one process-wide log file. Init must run first; until then
 * LogInfo drops messages silently.
 */
using Installer.Localization;
using System;
using System.IO;

namespace Installer.Framework
{
    public static class Logger
    {
        private static string logFilePath;

        // Initialize the Logger with the file path
        public static void Init(string filePath)
        {
            // File.Create does not create folders, so the directory must already exist.
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentException(LocalizationResource.Logger_LogFilePathCannotBeEmpty);
            }

            logFilePath = filePath;
            if (!File.Exists(logFilePath))
            {
                File.Create(logFilePath).Close();
            }
        }

        // Log an informational message
        public static void LogInfo(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;

            }
            if (string.IsNullOrEmpty(logFilePath))
            {
                return;
            }
            // Local time comes first, then [INFO] and the message; write failures are swallowed.
            string logMessage = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [INFO] {message}";
            try
            {
                File.AppendAllText(logFilePath, logMessage + Environment.NewLine);
            }
            catch
            {
            }
        }
    }
}
