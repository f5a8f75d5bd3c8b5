// Stands in for XtraReport.Print (printing a report without preview), written
// from this project's callers. The report is exported as PDF and handed to the system's print spooler (lp).
using System;
using System.Diagnostics;
using System.IO;

namespace DevExpress.XtraReports.UI
{
    internal static class ReportPrinter
    {
        /// <summary>Prints the report on the named printer (the default printer when the name is empty).</summary>
        internal static void Print(XtraReport report, string printerName)
        {
            if (report == null)
            {
                throw new ArgumentNullException(nameof(report));
            }

            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            try
            {
                using (var stream = File.Create(file))
                {
                    report.ExportToPdf(stream);
                }

                var startInfo = new ProcessStartInfo("lp") { UseShellExecute = false, RedirectStandardError = true };
                if (!string.IsNullOrEmpty(printerName))
                {
                    startInfo.ArgumentList.Add("-d");
                    startInfo.ArgumentList.Add(printerName);
                }

                startInfo.ArgumentList.Add(file);
                using (var process = Process.Start(startInfo))
                {
                    var error = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        throw new InvalidOperationException($"Printing on '{printerName}' failed: {error}");
                    }
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
