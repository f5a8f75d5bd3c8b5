/*
 * Carries the data an error report is built from as plain settable properties: the exception and
 * message, user and version details, screenshot and log text, view, action and rule descriptions,
 * and two configuration callbacks. It holds no logic and checks no values.
 */
using VELTETOR.Enterprise.Core.ErrorReporter;
using VELTETOR.Enterprise.ErrorReporter;
using System.Drawing;

namespace VELTETOR.Enterprise.Xaf.Win.ExceptionHandling;

public class ErrorReporterBaseInfo : IErrorReporterBaseInfo
{
    /// <summary>
    /// These delegate properties are null unless assigned, so any code that invokes the hooks has
    /// to check for null first.
    /// </summary>
    public Action<IExceptionReporterConfiguration> BeforeLoadConfiguration { get; set; }

    public Action<IExceptionReporterConfiguration> AfterLoadConfiguration { get; set; }

    public ErrorReporterType ErrorReporterType { get; set; }

    public string LogInfo { get; set; }

    public Image ScreenShot { get; set; }

    public bool ShowAdditionalInfo { get; set; }

    public string Message { get; set; }

    public string SecurityInfo { get; set; }

    public string ActionInfo { get; set; }

    public string ViewInfo { get; set; }

    public string RulesInfo { get; set; }

    public string ActionChildInfo { get; set; }

    public string ViewChildInfo { get; set; }

    public string RulesChildInfo { get; set; }

    public string ApplicationInfo { get; set; }

    public string Description { get; set; }

    public Exception Exception { get; set; }

    public string From { get; set; }

    public string UserName { get; set; }

    public Version Version { get; set; }
}
