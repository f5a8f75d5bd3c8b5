/*
 * Settings for the exception reporter. They hold contact details and a recipient list, plus a
 * subject, title and explanation text for each report kind: error, feedback and warning. They also
 * hold a background colour, feature flags and a support message. LoadConfiguration is the single
 * method that fills them.
 */
using System.Drawing;

namespace VELTETOR.Enterprise.ErrorReporter
{
    public interface IExceptionReporterConfiguration
    {
        string ContactName { get; set; }
        string ContactEmail { get; set; }
        string ContactWeb { get; set; }
        string ContactPhone { get; set; }
        List<string> To { get; set; }

        string ErrorSubject { get; set; }
        string InfoSubject { get; set; }
        string ErrorTitle { get; set; }
        string FeedbackTitle { get; set; }
        string WarningTitle { get; set; }

        string ErrorExplanation { get; set; }
        string FeedbackExplanation { get; set; }
        string WarningExplanation { get; set; }

        bool IsInfoReportingEnabled { get; set; }

        Color BackgroundColor { get; set; }
        string FeedBackReportText { get; set; }
        string ErrorReportText { get; set; }

        bool IsTakeScreenshotEnabled { get; set; }

        /// <summary>
        /// This property has no setter, so callers add files to the existing list instead of
        /// replacing it.
        /// </summary>
        List<string> FilesToAttach { get; }

        bool IsEditContactEmailEnabled { get; set; }
        string SupportCustomMessage { get; set; }

        void LoadConfiguration();
    }
}
