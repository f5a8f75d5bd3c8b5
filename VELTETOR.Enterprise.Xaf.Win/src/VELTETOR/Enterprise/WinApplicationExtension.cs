/*
 * Sets up a Windows Forms XAF application (report storage, tooltips, logon window controllers and
 * logoff tracking) and builds and shows error reports. SetupDefaultWinApplication is the entry
 * point: it calls the setup extensions and subscribes this class's static handlers, which toggle
 * the shared static WinApplicationHelper.IsLoggingOff flag and hide the wait form for one dialog
 * type. ShowReporter takes either a message or an exception; exceptions are routed by responsible
 * actor to ProcessException, which either shows a plain warning box or collects user, process,
 * log, security, diagnostics and screenshot data through CreateIErrorReporterBaseInfo into an
 * ExceptionReporter dialog. The remaining helpers find open windows by view id and object Guid,
 * and forward a startup URI to an already running instance through WM_COPYDATA.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraReports.Extensions;
using VELTETOR.Enterprise.Core.ErrorReporter;
using VELTETOR.Enterprise.IO.UriProtocol;
using VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer;
using VELTETOR.Enterprise.Persistent.Impl.SecurityModelSerializer;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Win;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Controls.Reporting;
using VELTETOR.Enterprise.Xaf.Win.ExceptionHandling;
using VELTETOR.Enterprise.Xaf.Win.IO;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xaf.Win.ReportsV2;
using VELTETOR.Enterprise.Xaf.Win.Templates;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Exceptions;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using static DevExpress.Persistent.Base.Tracing;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BM = VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Security;

namespace VELTETOR.Enterprise;

/// <summary>
/// All handlers here are static and attached with +=, so each setup call on an application adds
/// another subscription, and the tooltip handlers go to the static
/// ToolTipController.DefaultController, which is not tied to any one application.
/// </summary>
public static class WinApplicationExtension
{
    public static void SetupDefaultWinApplication(this BaseWinApplication winApplication)
    {
        // The application's UnitOfWorkFactory is read here, at setup time, so it needs to be
        // assigned before this method is called.
        winApplication.SetupReportStorage(winApplication.UnitOfWorkFactory);
        winApplication.SetupDefault<BaseWinApplication>();

        winApplication.SetupLogonDialogAlwaysOnTop();

        winApplication.SetupSuperTooltipsForActionHyperlinkClick();
        winApplication.SetupSimpleTooltips();

        // LoggedOn and LoggingOff together keep WinApplicationHelper.IsLoggingOff in step: it
        // becomes true when a logoff starts and stays true until the next successful logon clears
        // it.
        winApplication.LoggedOn += WinApplication_LoggedOn;
        winApplication.LoggingOff += WinApplication_LoggingOff;

        winApplication.SetupReportStorageWin();
        winApplication.ViewShowing += WinApplication_ViewShowing;
    }

    /// <summary>
    /// Builds the report storage extension with OpenReportDialog as its open-report dialog and
    /// registers it with RegisterExtensionGlobal, so it applies to the whole process and not only
    /// to this application instance.
    /// </summary>
    static void SetupReportStorageWin(this WinApplication winApplication)
    {
        var reportStorageExtension = new CustomReportStorageExtension(winApplication, false);
        reportStorageExtension.SetOpenReportDialogType<OpenReportDialog>();
        ReportStorageExtension.RegisterExtensionGlobal(reportStorageExtension);
    }

    /// <summary>
    /// Hides the wait form when a ValidationResultDialog view is about to be shown. Each link of
    /// the null chain is checked first, so a view with no object type info leaves the wait form as
    /// it is.
    /// </summary>
    private static void WinApplication_ViewShowing(object sender, ViewShowingEventArgs e)
    {
        WinApplication app = (WinApplication)sender;
        if (e.View != null && e.View.ObjectTypeInfo != null && e.View.ObjectTypeInfo.Type == typeof(BM.DomainComponents.ValidationResultDialog))
        {
            app.HideWaitForm();
        }
    }

    /// <summary>
    /// Only sets the shared static flag. The sender cast has no other use here, and the flag is
    /// reset solely by WinApplication_LoggedOn.
    /// </summary>
    private static void WinApplication_LoggingOff(object? sender, LoggingOffEventArgs e)
    {
        WinApplication app = (WinApplication)sender!;
        WinApplicationHelper.IsLoggingOff = true;
    }

    private static void WinApplication_LoggedOn(object? sender, LogonEventArgs e)
    {
        WinApplicationHelper.IsLoggingOff = false;
    }

    /// <summary>
    /// Configures the shared default tooltip controller. AutoPopDelay is in milliseconds, so
    /// int.MaxValue means about 24.8 days and tooltips effectively stay open until the pointer
    /// leaves. Clicking a hyperlink inside a tooltip passes e.Link to ProcessUtils.OpenUrl.
    /// </summary>
    public static void SetupSuperTooltipsForActionHyperlinkClick(this WinApplication winApplication)
    {
        var defaultController = ToolTipController.DefaultController;
        defaultController.AllowHtmlText = true;
        defaultController.AutoPopDelay = int.MaxValue;
        defaultController.HyperlinkClick += DefaultTooltipController_HyperlinkClick;
    }

    public static void SetupSimpleTooltips(this WinApplication winApplication)
    {
        ToolTipController.DefaultController.BeforeShow += BeforeShow;
    }

    /// <summary>
    /// Wraps a plain tooltip in a SuperToolTip with one HTML-enabled item that holds the plain
    /// text. A tooltip that already has a SuperTip is left untouched.
    /// </summary>
    private static void BeforeShow(object? sender, ToolTipControllerShowEventArgs e)
    {
        if (e.SuperTip == null)
        {
            SuperToolTip toolTip = new SuperToolTip();
            toolTip.AllowHtmlText = DevExpress.Utils.DefaultBoolean.True;
            toolTip.Items.Add(new ToolTipItem()
            {
                Text = e.ToolTip
            });
            e.SuperTip = toolTip;
        }
    }

    /// <summary>
    /// Each logon window gets its own new LogonWindowController through the
    /// CreateCustomLogonWindowControllers event.
    /// </summary>
    public static void SetupLogonDialogAlwaysOnTop(this WinApplication winApplication)
    {
        winApplication.CreateCustomLogonWindowControllers += WinApplication_CreateCustomLogonWindowControllers;
    }

    /// <summary>
    /// The customization delegates are copied only when set, so otherwise ErrorReporterBaseInfo
    /// keeps its own values. Data is gathered according to the report type. Info gets user, process
    /// info, log text and version. Warning also gets diagnostics and a screenshot. Exception gets
    /// all of that plus serialized security info, but only when no debugger is attached.
    /// </summary>
    private static ErrorReporterBaseInfo CreateIErrorReporterBaseInfo(BaseWinApplication winApplication,
                                                                              Exception? ex,
                                                                              ErrorReporterType errorReporterType,
                                                                              string? message)
    {
        ErrorReporterBaseInfo ret = new ErrorReporterBaseInfo();
        if (winApplication.CustomizeExceptionReporterConfigurationAfterLoad != null)
        {
            ret.AfterLoadConfiguration = winApplication.CustomizeExceptionReporterConfigurationAfterLoad;
        }

        if (winApplication.CustomizeExceptionReporterConfigurationBeforeLoad != null)
        {
            ret.BeforeLoadConfiguration = winApplication.CustomizeExceptionReporterConfigurationBeforeLoad;
        }

        ret.Exception = ex;
        ret.ErrorReporterType = errorReporterType;
        ret.Message = message;

        // The whole gathering block shares one object space, which is disposed at the end of the
        // try. The empty catch means a failure at any step (for example, reading the user from the
        // database) stops gathering at that point, and the partly filled object is still returned.
        try
        {
            using IElrivioObjectSpace os = winApplication.CreateElrivioObjectSpace();
            var user = ElrivioSecuritySystemImpl.GetCurrentUserFromDatabase(os, false);
            ret.UserName = user?.UserName;
            ret.From = user?.GetNotificationEmailAddress();
            // The user name found above is passed into the process report, so it is null in that
            // text when no current user could be read.
            ret.ApplicationInfo = winApplication.GetProcessInfo(ret.UserName);
            ret.LogInfo = GetLogInfo();
            // The version comes from the assembly that defines the concrete application type, not
            // from this extension's assembly.
            ret.Version = winApplication.GetType().Assembly.GetName().Version;
            if (errorReporterType != ErrorReporterType.Info)
            {
                if (!Debugger.IsAttached && errorReporterType != ErrorReporterType.Warning)
                {
                    ret.SecurityInfo = GetSecurityInfo(os.ElrivioUnitOfWork);
                }

                GetDiagnosticsInfo(winApplication, ret);
                ret.ScreenShot = GetScreenshot(winApplication);
            }
        }
        catch { }

        // This is evaluated outside the try, so an exception thrown here reaches the caller
        // instead of being swallowed.
        ret.ShowAdditionalInfo = winApplication.HasCurrentUserSystemAccount();
        return ret;
    }

    /// <summary>
    /// Captures the main window's template as a Form. The result is null when there is no main
    /// window or template, and also when the cast or the capture throws, because the empty catch
    /// covers both.
    /// </summary>
    private static System.Drawing.Image? GetScreenshot(WinApplication winApplication)
    {
        ElrivioArgumentException.ThrowIfNull(winApplication, nameof(winApplication));
        System.Drawing.Image? ret = null;
        if (winApplication.MainWindow != null && winApplication.MainWindow.Template != null)
        {
            try
            {
                ret = ScreenshotTaker.TakeScreenShot((Form)winApplication.MainWindow.Template);
            }
            catch { }
        }

        return ret;
    }

    /// <summary>
    /// Returns the full text of the first configured exception-reporter file sink, or null when no
    /// path is configured or the file does not exist. FileShare.ReadWrite lets the file be opened
    /// while the logger may still hold it open for writing. Read errors are not caught here; they
    /// end up in the caller's catch.
    /// </summary>
    private static string? GetLogInfo()
    {
        string? ret = null;

        string? fileName = null;
        if (ElrivioLoggerFactory.Options.ExceptionReporterFileSinkPaths != null &&
            ElrivioLoggerFactory.Options.ExceptionReporterFileSinkPaths.Count > 0)
        {
            fileName = ElrivioLoggerFactory.Options.ExceptionReporterFileSinkPaths.FirstOrDefault();
        }

        if (fileName != null && File.Exists(fileName))
        {
            using FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using StreamReader streamReader = new StreamReader(fileStream, System.Text.Encoding.UTF8);
            ret = streamReader.ReadToEnd();
        }

        return ret;
    }

    /// <summary>
    /// Serializes every permission of the given session with RoleSerializeType.AllPermissions into
    /// one string.
    /// </summary>
    private static string GetSecurityInfo(IElrivioSession session)
    {
        PermissionPolicySerializer serializer = new PermissionPolicySerializer();
        return serializer.Serialize(session, RoleSerializeType.AllPermissions);
    }

    /// <summary>
    /// Fills ViewInfo and ActionInfo from the main window's controllers, then fills ViewChildInfo
    /// and ActionChildInfo from the window whose form is the main form's active MDI child. Without
    /// a main window nothing is set, and each field stays unset when its controller is not found.
    /// </summary>
    private static void GetDiagnosticsInfo(WinApplication application, ErrorReporterBaseInfo errorReporterBaseInfo)
    {
        ElrivioArgumentException.ThrowIfNull(application, nameof(application));
        ElrivioArgumentException.ThrowIfNull(errorReporterBaseInfo, nameof(errorReporterBaseInfo));

        if (application.MainWindow != null)
        {
            DevExpress.ExpressApp.SystemModule.ViewInfoController? viewInfoController = null;
            DevExpress.ExpressApp.SystemModule.ActionsInfoController? actionsInfoController = null;

            viewInfoController = application.MainWindow!.GetController<DevExpress.ExpressApp.SystemModule.ViewInfoController>();
            if (viewInfoController != null)
            {
                errorReporterBaseInfo.ViewInfo = viewInfoController.GetDiagnosticInfoObjectString();
            }

            actionsInfoController = application.MainWindow!.GetController<DevExpress.ExpressApp.SystemModule.ActionsInfoController>();
            if (actionsInfoController != null)
            {
                errorReporterBaseInfo.ActionInfo = actionsInfoController.GetDiagnosticInfoObjectString();
            }

            // We need to get the active child form (master - detail) and not the active view (if more than 1 controls are available
            // with active window the active child is the first one)
            Form? activeForm = ((WinWindow)application.MainWindow!).Form.ActiveMdiChild;
            if (activeForm != null)
            {
                // The foreach casts every window in the strategy to WinWindow. Forms compare by
                // reference, so only the window that owns the active child form matches.
                foreach (DevExpress.ExpressApp.Win.WinWindow window in application.ShowViewStrategy.Windows)
                {
                    if (object.Equals(window.Form, activeForm))
                    {
                        viewInfoController = window!.GetController<DevExpress.ExpressApp.SystemModule.ViewInfoController>();
                        if (viewInfoController != null)
                        {
                            errorReporterBaseInfo.ViewChildInfo = viewInfoController.GetDiagnosticInfoObjectString();
                        }

                        actionsInfoController = window.GetController<DevExpress.ExpressApp.SystemModule.ActionsInfoController>();
                        if (actionsInfoController != null)
                        {
                            errorReporterBaseInfo.ActionChildInfo = actionsInfoController.GetDiagnosticInfoObjectString();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds a localized text block: the local time, the zone name (DaylightName when daylight
    /// saving is in effect now, otherwise StandardName) and the UTC time. After that come the type,
    /// message and stack of the exception and of its direct InnerException only; deeper inner
    /// exceptions are not written. With a null exception only the time header is returned.
    /// </summary>
    private static string GetExceptionReport(Exception? ex)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_Time, DateTime.Now));
        sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_Zone,
                                                                                               (TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now) ?
                                                                                               TimeZoneInfo.Local.DaylightName :
                                                                                               TimeZoneInfo.Local.StandardName)));
        sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_Utc, TimeZoneInfo.ConvertTimeToUtc(DateTime.Now, TimeZoneInfo.Local)));
        sb.AppendLine();

        if (ex != null)
        {
            sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_Type, ex.GetType()));
            sb.AppendLine();
            sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_Message, ex.Message));
            sb.AppendLine();
            sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_Stack, ex.StackTrace));
            sb.AppendLine();
            if (ex.InnerException != null)
            {
                sb.AppendLine();
                sb.AppendLine(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_InnerException);
                sb.AppendLine("---------------");
                sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_Type, ex.InnerException.GetType()));
                sb.AppendLine();
                sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_Message, ex.InnerException.Message));
                sb.AppendLine();
                sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_Stack, ex.InnerException.StackTrace));
                sb.AppendLine();
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Collects application, system, screen and process sections into one text. Byte counts are
    /// divided by 1048576 (2^20) with integer division, so values are whole mebibytes rounded down:
    /// for example, a working set of 157,286,400 bytes is shown as 150. Each
    /// Process.GetCurrentProcess call takes its own snapshot, so the figures in the two memory
    /// sections can differ slightly.
    /// </summary>
    private static string GetProcessInfo(this WinApplication winApplication, string? userName)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.AppendLine(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_Application);
        sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_Name, Application.ProductName));
        sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_Version, Application.ProductVersion));
        sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_CurrentUserInApplicationInfo, userName));
        sb.AppendLine();
        sb.AppendLine(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_SystemInfo);
        sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_Computer, Environment.MachineName));
        sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_OSVersion, Environment.OSVersion));
        sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_ProcessorCount, Environment.ProcessorCount));

        long _MemUsed = Process.GetCurrentProcess().WorkingSet64 / 1048576;
        long _VMemUsed = Process.GetCurrentProcess().PagedMemorySize64 / 1048576;
        sb.AppendFormat(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_PhysicalMemoryUsed, _MemUsed);
        sb.AppendLine();
        sb.AppendFormat(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_VirtualMemoryUsed, _VMemUsed);
        sb.AppendLine();
        // The counter is passed by ref through every GetScreenInfo call, so screens are numbered
        // 0, 1, 2 in the order of Screen.AllScreens.
        var id = 0;
        foreach (Screen scr in System.Windows.Forms.Screen.AllScreens)
        {
            sb.AppendLine(GetScreenInfo(scr, ref id));
        }

        sb.AppendLine();

        // Extract Process Information
        Process p = Process.GetCurrentProcess();
        sb.AppendLine(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_ProcessorInfo);
        sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_Name, p.ProcessName));
        sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_ActiveWindow, p.MainWindowTitle));
        sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_Priority, p.PriorityClass));
        sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_Reactions, p.Responding));
        sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_CpuTime, p.TotalProcessorTime));
        sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_UsedMemory, p.WorkingSet64 / 1048576));
        sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_VirutalMemory, p.VirtualMemorySize64 / 1048576));
        sb.AppendLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_ActiveThreads, p.Threads.Count));
        
        return sb.ToString();
    }

    /// <summary>
    /// Formats one screen's bounds, working area, primary flag and colour depth, then advances the
    /// caller's counter. id++ passes the current value and then increments it: with id = 0, this
    /// screen is shown as 0 and the caller's id becomes 1. Right and Bottom are X+Width and
    /// Y+Height, so a 1920×1080 screen at the origin reads 0, 0, 1920, 1080.
    /// </summary>
    public static string GetScreenInfo(Screen scr, ref int id)
    {
        string TempInfo = string.Format(LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetScreenInfo_Information,
                                                                                     id++,
                                                                                     scr.Bounds.Left,
                                                                                     scr.Bounds.Top,
                                                                                     scr.Bounds.Right,
                                                                                     scr.Bounds.Bottom,
                                                                                     scr.WorkingArea.Left,
                                                                                     scr.WorkingArea.Top,
                                                                                     scr.WorkingArea.Right,
                                                                                     scr.WorkingArea.Bottom,
                                                                                     (scr.Primary ?
                                                                                         LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetScreenInfo_Yes : LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_GetScreenInfo_No),
                                                                                     (scr.BitsPerPixel));

        return TempInfo;
    }

    /// <summary>
    /// Logs the request first: Exception through LogError, Info and Warning through LogText. Info
    /// needs a non-blank message, otherwise InvalidOperationException is thrown; it shows only a
    /// warning box and no reporter dialog. Every other type builds report data with a null
    /// exception and shows ExceptionReporter modally.
    /// </summary>
    public static void ShowReporter(this BaseWinApplication winApplication, ErrorReporterType errorReporterType, string? message = null)
    {
        string messageTrace = "Exception reporter shown\r\nErrorReporterType: {0} \r\nMessage: \n{1}";
        switch (errorReporterType)
        {
            case ErrorReporterType.Exception:
                Tracer.LogError(string.Format(messageTrace, errorReporterType.ToString(), message));
                break;
            case ErrorReporterType.Info:
                Tracer.LogText(string.Format(messageTrace, errorReporterType.ToString(), message));
                break;
            case ErrorReporterType.Warning:
                Tracer.LogText(string.Format(messageTrace, errorReporterType.ToString(), message));
                break;
        }

        if (errorReporterType == ErrorReporterType.Info)
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                throw new InvalidOperationException($"Message cannot be null if {nameof(errorReporterType)} == {nameof(ErrorReporterType)}.{nameof(ErrorReporterType.Info)}.");
            }

            // The caption comes from the "Warning.Title" app setting and falls back to the
            // localized warning title when that setting is not present.
            string caption = AppConfigManager.GetAppSettings(true)!.GetString("Warning.Title", LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_ShowReporter_Warning)!;
            winApplication.ShowWarning(message, caption);
            return;
        }

        ExceptionReporter error = new ExceptionReporter(CreateIErrorReporterBaseInfo(winApplication, null, errorReporterType, message));
        error.ShowDialog();
    }

    /// <summary>
    /// Picks the responsible actor from the exception itself or, failing that, from its direct
    /// InnerException only. In the inner case the inner exception is what gets processed and
    /// reported. Any other exception is treated as the developer's responsibility.
    /// </summary>
    public static void ShowReporter(this BaseWinApplication winApplication, Exception exception)
    {
        ElrivioArgumentException.ThrowIfNull(winApplication, nameof(winApplication));

        if (exception is IResponsibleActorException)
        {
            IResponsibleActorException ex = (IResponsibleActorException)exception;
            ProcessException(winApplication, exception, ex.Actor);
        }
        else if (exception.InnerException is IResponsibleActorException)
        {
            IResponsibleActorException ex = (IResponsibleActorException)exception.InnerException;
            ProcessException(winApplication, exception.InnerException, ex.Actor);
        }
        else
        {
            ProcessException(winApplication, exception, ResponsibleActor.Developer);
        }
    }

    /// <summary>
    /// A user-caused exception only shows its message in a warning box and is not logged. Every
    /// other actor logs the exception, shows a wait form while report data is gathered, and then
    /// shows the reporter modally, owned by the main form, or with no owner when the main window
    /// template is not a Form.
    /// </summary>
    private static void ProcessException(BaseWinApplication winApplication, Exception exception, ResponsibleActor actor)
    {
        if (actor == ResponsibleActor.User)
        {
            string caption = AppConfigManager.GetAppSettings(true)!.GetString("Warning.Title", LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_ShowReporter_Warning)!;
            XtraMessageBox.Show(exception.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }
        else
        {
            if (exception != null)
            {
                ElrivioLogger.Get(typeof(WinApplicationExtension)).LogError(exception, "");
            }

            ExceptionReporter? reporter = null;
            try
            {
                string WaitFormMessage = LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_ProcessException_PleaseWaitMessage!;
                string WaitFormDescription = LocalizationResource.VELTETOR_ELRIVIO_WinApplicationExtension_ProcessException_errorMessage;

                // A wait form that fails to show is ignored, so report gathering still goes ahead.
                try
                {
                    winApplication.ShowWaitForm(WaitFormMessage, WaitFormDescription);
                }
                catch { }

                reporter = new ExceptionReporter(CreateIErrorReporterBaseInfo(winApplication, exception, ErrorReporterType.Exception, null));
            }
            finally
            {
                // Hiding in finally keeps the wait form from staying open when building the report
                // data throws.
                winApplication.HideWaitForm();
            }
            reporter.ShowDialog((IWin32Window?)(winApplication.MainWindow?.Template as Form));
        }
    }

    /// <summary>
    /// Returns the first strategy window whose view Id equals viewId, using ordinal string
    /// equality. The result is null when the strategy is not a WinShowViewStrategyBase or when no
    /// window matches.
    /// </summary>
    public static WinWindow? FindWindowByViewId(this XafApplication xafApplication, string viewId)
    {
        WinWindow window = null;
        var showViewStrategyBase = xafApplication.ShowViewStrategy as WinShowViewStrategyBase;
        if (showViewStrategyBase != null)
        {
            window = showViewStrategyBase.Windows.FirstOrDefault(i => i.View != null && i.View.Id == viewId);
        }

        return window;
    }

    /// <summary>
    /// Only the first window with the same view Id is examined. When isPersistent is true and the
    /// current object has a Guid, that window must show an object with the same Guid. Example: two
    /// detail windows of one view Id show records A and B, and the view shows B; if A's window
    /// comes first, the result is null. Otherwise, a match on Id alone is enough.
    /// </summary>
    public static WinWindow? FindWindowByView(this XafApplication xafApplication, DevExpress.ExpressApp.View view, bool isPersistent)
    {
        WinWindow result = null;

        var window = FindWindowByViewId(xafApplication, view.Id);

        if (window != null)
        {
            if (isPersistent && view.CurrentObject != null && view.CurrentObject is BM.IGuidIdentifiedObject)
            {
                Guid objectGuid = ((BM.IGuidIdentifiedObject)view.CurrentObject).Guid;
                if (window.View.CurrentObject != null && window.View.CurrentObject is BM.IGuidIdentifiedObject)
                {
                    if (objectGuid == ((BM.IGuidIdentifiedObject)window.View.CurrentObject).Guid)
                    {
                        result = window;
                    }
                }
            }
            else
            {
                result = window;
            }
        }

        return result;
    }

    /// <summary>
    /// Unlike FindWindowByView, this checks every window and returns the first one whose view Id
    /// and current object Guid both match. Windows whose current object has no Guid never match.
    /// </summary>
    public static WinWindow? FindWindowByViewIdAndObjectGuid(this XafApplication xafApplication, Guid guid, string detailViewId)
    {
        WinWindow? window = null;
        var showViewStrategyBase = xafApplication.ShowViewStrategy as WinShowViewStrategyBase;
        if (showViewStrategyBase != null)
        {
            window = showViewStrategyBase.Windows.FirstOrDefault(
                            i =>
                            {
                                if (i.View?.Id == detailViewId)
                                {
                                    BM.IGuidIdentifiedObject? identifiedObej = i.View.CurrentObject as BM.IGuidIdentifiedObject;
                                    if (identifiedObej != null)
                                    {
                                        return identifiedObej.Guid == guid;
                                    }
                                }

                                return false;
                            }
            );
        }

        return window;
    }

    /// <summary>
    /// Needs exactly one argument that parses as a valid application URI with an operation other
    /// than None; any other input returns false and does nothing. If another instance is running,
    /// the URI is forwarded to it and true is returned. Otherwise the URI is registered on this
    /// application and false is returned.
    /// </summary>
    public static bool HandleApplicationUriOnStartUp(this IXafApplicationUriHandler application, string[] args)
    {
        bool ret = false;

        if (args.Length == 1)
        {
            ApplicationUri uri = ApplicationUri.Parse(args[0]);
            if (uri.IsValidApplicationProtocol && !uri.OperationType.IsNoneOperationType())
            {
                string message = args[0];
                // check for already started applications
                Process[] processes = NativeFormMethods.GetConcurrentProcesses();
                ((IElrivioXafApplication)application).Logger.LogDebug($"Handling application uri from windows. Uri: {message}");
                if (processes.Length > 0)
                {
                    // Only the first concurrent process receives the message.
                    var windowHandle = processes[0].MainWindowHandle;
                    IntPtr dataStruct = IntPtr.Zero;

                    try
                    {
                        NativeFormMethods.COPYDATASTRUCT copydata = new NativeFormMethods.COPYDATASTRUCT();
                        copydata.dwData = (IntPtr)2;
                        // The string is marshalled as ANSI, so the length plus one counts the
                        // terminating null byte in the buffer.
                        copydata.cbData = message.Length + 1;
                        copydata.lpData = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(message);

                        dataStruct = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(copydata));
                        System.Runtime.InteropServices.Marshal.StructureToPtr(copydata, dataStruct, false);

                        NativeFormMethods.MaximizeWindowIfMinimized(windowHandle);
                        NativeFormMethods.SetForegroundWindow(windowHandle);

                        // SendMessage waits until the receiving window has handled WM_COPYDATA, so
                        // the structure memory stays valid for the whole call and can be freed
                        // afterwards in finally. If the send throws, the error is logged and the
                        // method returns false.
                        NativeFormMethods.SendMessage(windowHandle, NativeFormMethods.WM_COPYDATA, IntPtr.Zero, dataStruct);
                        ret = true;
                    }
                    catch (Exception ex)
                    {
                        ElrivioLogger.Get(typeof(WinApplicationExtension)).LogError(ex, "Error while trying "
                                                                                          + "to send message to existing application.");
                    }
                    finally
                    {
                        if (dataStruct != IntPtr.Zero)
                        {
                            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(dataStruct);
                        }
                    }
                }
                else
                {
                    application.RegisterApplicationUriOnStartUp(uri);
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Opens the clicked tooltip link through ProcessUtils.OpenUrl.
    /// </summary>
    private static void DefaultTooltipController_HyperlinkClick(object? sender, HyperlinkClickEventArgs e)
    {
        ProcessUtils.OpenUrl(e.Link, false);
    }

    private static void WinApplication_CreateCustomLogonWindowControllers(object? sender, CreateCustomLogonWindowControllersEventArgs e)
    {
        e.Controllers.Add(new LogonWindowController());
    }
}
