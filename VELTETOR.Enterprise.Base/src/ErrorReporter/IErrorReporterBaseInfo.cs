/*
 * Properties that gather the data for one error report: the exception, a message, a description, a
 * screenshot, the sender, the user, the version and text sections for security, application,
 * action, view and rules. Action, view and rules each have a matching child section.
 * ShowAdditionalInfo is a flag, and ErrorReporterType selects the report kind.
 */
using VELTETOR.Enterprise.Core.ErrorReporter;
using System.Drawing;

namespace VELTETOR.Enterprise.ErrorReporter
{
    public interface IErrorReporterBaseInfo
    {
        #region Properties
        /// <summary>
        /// These two callbacks each receive the IExceptionReporterConfiguration, so a caller can
        /// adjust the reporter configuration from outside.
        /// </summary>
        Action<IExceptionReporterConfiguration> AfterLoadConfiguration { get; set; }
        Action<IExceptionReporterConfiguration> BeforeLoadConfiguration { get; set; }
        ErrorReporterType ErrorReporterType { get; set; }
        string LogInfo { get; set; }
        Image ScreenShot { get; set; }
        bool ShowAdditionalInfo { get; set; }
        string Message { get; set; }
        string SecurityInfo { get; set; }
        string ActionInfo { get; set; }
        string ViewInfo { get; set; }
        string RulesInfo { get; set; }
        string ActionChildInfo { get; set; }
        string ViewChildInfo { get; set; }
        string RulesChildInfo { get; set; }
        string ApplicationInfo { get; set; }
        string Description { get; set; }
        Exception Exception { get; set; }
        string From { get; set; }
        string UserName { get; set; }
        Version Version { get; set; }
        #endregion
    }
}
