namespace VELTETOR.Enterprise;

using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.UI.XafTemplates;
using DevExpress.ExpressApp;
using System;

public static partial class XafApplicationExtension
{
    /// <summary>
    /// Central check for the message methods below, which fail with ArgumentException instead of
    /// silently doing nothing like the wait form and alert methods.
    /// </summary>
    private static IMessageDialogSupported GuardMessagingSupported(XafApplication application)
    {
        if (application is not IMessageDialogSupported applicationEx)
        {
            throw new ArgumentException($"Application must implement interface '{nameof(IMessageDialogSupported)}'");
        }
        return applicationEx;
    }

    public static void ShowInfo(this XafApplication application, string text, string caption)
    {
        GuardMessagingSupported(application)
            .ShowInfo(text, caption);
    }

    /// <summary>
    /// The caption here is the fixed, unlocalized text "Info", unlike the warning overload, which
    /// uses a localized caption.
    /// </summary>
    public static void ShowInfo(this XafApplication application, string text)
    {
        GuardMessagingSupported(application)
            .ShowInfo(text, "Info");
    }

    public static void ShowWarning(this XafApplication application, string text, string caption)
    {
        GuardMessagingSupported(application)
            .ShowWarning(text, caption);
    }

    public static void ShowWarning(this XafApplication application, string text)
    {
        GuardMessagingSupported(application)
            .ShowWarning(text, LocalizationResource.VELTETOR_ELRIVIO_XafApplicationExtension_ShowWarning_WarningCaption);
    }

    public static GeneralDialogResult ShowQuestion(this XafApplication application, string text, string caption, MessageDialogButtons buttons = MessageDialogButtons.YesNo)
    {
        return GuardMessagingSupported(application)
            .ShowQuestion(text, caption, buttons);
    }
    /// <summary>
    /// Uses the application name as the dialog caption.
    /// </summary>
    public static GeneralDialogResult ShowQuestion(this XafApplication application, string text, MessageDialogButtons buttons = MessageDialogButtons.YesNo)
    {
        return GuardMessagingSupported(application)
            .ShowQuestion(text, application.ApplicationName, buttons);
    }

    /// <summary>
    /// Create an instance of <see cref="IOpenFileDialog"/>
    /// </summary>
    /// <exception cref="ArgumentException"/>
    public static IOpenFileDialog CreateOpenFileDialog(this XafApplication application)
    {
        if(application is IOpenFileDialogSupported applicationEx)
        {
            return applicationEx.CreateOpenFileDialog();
        }
        throw new ArgumentException("Argument 'application' must implement 'IOpenFileDialogSupported' inteface!");
    }

    /// <summary>
    /// Create an instance of <see cref="ISaveFileDialog"/>
    /// </summary>
    /// <exception cref="ArgumentException"/>
    public static ISaveFileDialog CreateSaveFileDialog(this XafApplication application)
    {
        if (application is ISaveFileDialogSupported applicationEx)
        {
            return applicationEx.CreateSaveFileDialog();
        }
        throw new ArgumentException("Argument 'application' must implement 'ISaveFileDialogSupported' inteface!");
    }

    /// <summary>
    /// Create an instance of <see cref="IFolderBrowserDialog"/>
    /// </summary>
    /// <exception cref="ArgumentException"/>
    public static IFolderBrowserDialog CreateFolderBrowserDialog(this XafApplication application)
    {
        if (application is IFolderBrowserDialogSupported applicationEx)
        {
            return applicationEx.CreateFolderBrowserDialog();
        }
        throw new ArgumentException("Argument 'application' must implement 'IFolderBrowserDialogSupported' inteface!");
    }

    /// <summary>
    /// Try to convert <see cref="XafApplication"/> to <see cref="IWaitFormSupported"/>.
    /// </summary>
    public static bool TryConvertToWaitFormTemplate(this XafApplication xafApplication, out IWaitFormSupported? waitFormTemplate)
    {
        // The application itself takes precedence; the main window template is only asked when the
        // application does not support wait forms.
        if(xafApplication is IWaitFormSupported waitFormSupported)
        {
            waitFormTemplate = waitFormSupported;
            return true;
        }

        // Null-conditional access means a null application, or one without a main window or
        // template, returns false instead of throwing.
        if(xafApplication?.MainWindow?.Template is IWaitFormSupported templateWaitFormSupported)
        {
            waitFormTemplate = templateWaitFormSupported;
            return true;
        }

        waitFormTemplate = null;
        return false;
    }

    /// <summary>
    /// Try to convert <see cref="XafApplication"/> to <see cref="IAlertControlSupported"/>.
    /// </summary>
    public static bool TryConvertToAlertTemplate(this XafApplication xafApplication, out IAlertControlSupported? alertTemplate)
    {
        // Same lookup order as the wait form version: application first, then main window
        // template.
        if (xafApplication is IAlertControlSupported alertSupported)
        {
            alertTemplate = alertSupported;
            return true;
        }

        if (xafApplication?.MainWindow?.Template is IAlertControlSupported templateAlertSupported)
        {
            alertTemplate = templateAlertSupported;
            return true;
        }

        alertTemplate = null;
        return false;
    }

    #region Wait Form Methods

    /// <summary>
    /// Show a wait form.
    /// </summary>
    public static void ShowWaitForm(this XafApplication xafApplication)
    {
        // All wait form methods do nothing when neither the application nor its template supports
        // wait forms.
        if (xafApplication.TryConvertToWaitFormTemplate(out IWaitFormSupported? waitFormTemplate))
            waitFormTemplate!.ShowWaitForm();
    }

    /// <summary>
    /// Show a wait form with a delay.
    /// </summary>
    public static void ShowWaitForm(this XafApplication xafApplication, int delay)
    {
        if (xafApplication.TryConvertToWaitFormTemplate(out IWaitFormSupported? waitFormTemplate))
            waitFormTemplate!.ShowWaitForm(delay);
    }

    /// <summary>
    /// Show a wait form with a caption and/or description. Use the same caption and/or description when an update happens.
    /// </summary>
    public static void ShowWaitForm(this XafApplication xafApplication, string? caption, string? description)
    {
        if (xafApplication.TryConvertToWaitFormTemplate(out IWaitFormSupported? waitFormTemplate))
        {
            // Update is called right after show so that the caption and description are also
            // stored as the current update values.
            waitFormTemplate!.ShowWaitForm(caption, description);
            waitFormTemplate.UpdateWaitForm(caption, description);
        }
    }

    /// <summary>
    /// Show a wait form with a description. The same caption will be used when an update happens.
    /// </summary>
    public static void ShowWaitForm(this XafApplication xafApplication, string description)
    {
        if (xafApplication.TryConvertToWaitFormTemplate(out IWaitFormSupported? waitFormTemplate))
        {
            // A null caption is passed to both calls, so any caption shown comes from the
            // template's own default.
            waitFormTemplate!.ShowWaitForm(caption: null, description);
            waitFormTemplate.UpdateWaitForm(caption: null, description);
        }
    }

    /// <summary>
    /// Show a wait form with a caption, description and delay. Use the same caption and/or description when an update happens.
    /// </summary>
    public static void ShowWaitForm(this XafApplication xafApplication, string? caption, string? description, int delay)
    {
        if (xafApplication.TryConvertToWaitFormTemplate(out IWaitFormSupported? waitFormTemplate))
        {
            waitFormTemplate!.ShowWaitForm(caption, description, delay);
            waitFormTemplate.UpdateWaitForm(caption, description);
        }
    }

    /// <summary>
    /// Update the opened wait form with a new caption and/or description.
    /// </summary>
    public static void UpdateWaitForm(this XafApplication xafApplication, string? caption, string? description)
    {
        if (xafApplication.TryConvertToWaitFormTemplate(out IWaitFormSupported? waitFormTemplate))
            waitFormTemplate!.UpdateWaitForm(caption, description);
    }

    /// <summary>
    /// Close the opened wait form. If is has a delay, just cancel the opening.
    /// </summary>
    public static void HideWaitForm(this XafApplication xafApplication)
    {
        if (xafApplication.TryConvertToWaitFormTemplate(out IWaitFormSupported? waitFormTemplate))
            waitFormTemplate!.HideWaitForm();
    }
    #endregion

    #region Alert Methods
    /// <summary>
    /// Show an alert with the given level.
    /// </summary>
    /// <param name="xafApplication">The Xaf Application</param>
    /// <param name="message">Message to be shown</param>
    /// <param name="caption">Caption/Title of the alert</param>
    /// <param name="level"><inheritdoc cref="ElrivioAlertLevel"/></param>
    /// <param name="throwExceptionWhenTextExceed">Set to <see langword="false"/> if you want to disable exception when the description exceed maxlength.</param>
    /// <param name="formId">WinForm Specific. Defines where alert is shown.</param>
    public static void ShowAlert(this XafApplication xafApplication, string message, string caption = "", ElrivioAlertLevel level = ElrivioAlertLevel.Info, bool throwExceptionWhenTextExceed = true, string? formId = null)
    {
        // All alert methods do nothing when no alert support is found, so a missing alert never
        // raises an error here.
        if (xafApplication.TryConvertToAlertTemplate(out IAlertControlSupported? alertTemplate))
        {
            alertTemplate!.ShowAlert(message, caption, level, throwExceptionWhenTextExceed, formId);
        }
    }

    /// <summary>
    /// Show an info alert.
    /// </summary>
    /// <param name="xafApplication">The Xaf Application</param>
    /// <param name="message">Message to be shown</param>
    /// <param name="caption">Caption/Title of the alert</param>
    /// <param name="throwExceptionWhenTextExceed">Set to <see langword="false"/> if you want to disable exception when the description exceed maxlength.</param>
    /// <param name="formId">WinForm Specific. Defines where alert is shown.</param>
    public static void ShowAlertInfo(this XafApplication xafApplication, string message, string caption = "", bool throwExceptionWhenTextExceed = true, string? formId = null)
    {
        if (xafApplication.TryConvertToAlertTemplate(out IAlertControlSupported? alertTemplate))
        {
            alertTemplate!.ShowAlert(message, caption, ElrivioAlertLevel.Info, throwExceptionWhenTextExceed, formId);
        }
    }

    /// <summary>
    /// Show a warning alert.
    /// </summary>
    /// <param name="xafApplication">The Xaf Application</param>
    /// <param name="message">Message to be shown</param>
    /// <param name="caption">Caption/Title of the alert</param>
    /// <param name="throwExceptionWhenTextExceed">Set to <see langword="false"/> if you want to disable exception when the description exceed maxlength.</param>
    /// <param name="formId">WinForm Specific. Defines where alert is shown.</param>
    public static void ShowAlertWarning(this XafApplication xafApplication, string message, string caption = "", bool throwExceptionWhenTextExceed = true, string? formId = null)
    {
        if (xafApplication.TryConvertToAlertTemplate(out IAlertControlSupported? alertTemplate))
        {
            alertTemplate!.ShowAlert(message, caption, ElrivioAlertLevel.Warning, throwExceptionWhenTextExceed, formId);
        }
    }

    /// <summary>
    /// Show an error alert.
    /// </summary>
    /// <param name="xafApplication">The Xaf Application</param>
    /// <param name="message">Message to be shown</param>
    /// <param name="caption">Caption/Title of the alert</param>
    /// <param name="throwExceptionWhenTextExceed">Set to <see langword="false"/> if you want to disable exception when the description exceed maxlength.</param>
    /// <param name="formId">WinForm Specific. Defines where alert is shown.</param>
    public static void ShowAlertError(this XafApplication xafApplication, string message, string caption = "", bool throwExceptionWhenTextExceed = true, string? formId = null)
    {
        if (xafApplication.TryConvertToAlertTemplate(out IAlertControlSupported? alertTemplate))
        {
            alertTemplate!.ShowAlert(message, caption, ElrivioAlertLevel.Error, throwExceptionWhenTextExceed, formId);
        }
    }

    /// <summary>
    /// Same as the other level shortcuts, with the level fixed to Success.
    /// </summary>
    public static void ShowAlertSuccess(this XafApplication xafApplication, string message, string caption = "", bool throwExceptionWhenTextExceed = true, string? formId = null)
    {
        if (xafApplication.TryConvertToAlertTemplate(out IAlertControlSupported? alertTemplate))
        {
            alertTemplate!.ShowAlert(message, caption, ElrivioAlertLevel.Success, throwExceptionWhenTextExceed, formId);
        }
    }

    /// <summary>
    /// Show an alert created from an <see cref="ElrivioAlertInfo"/>.
    /// </summary>
    /// <param name="xafApplication">The XAF Application</param>
    /// <param name="alertInfo"><inheritdoc cref="ElrivioAlertInfo"/></param>
    /// <param name="throwExceptionWhenTextExceed">Set to <see langword="false"/> if you want to disable exception when the description exceed maxlength.</param>
    public static void ShowAlert(this XafApplication xafApplication, ElrivioAlertInfo alertInfo, bool throwExceptionWhenTextExceed = true)
    {
        if (xafApplication.TryConvertToAlertTemplate(out IAlertControlSupported? alertTemplate))
        {
            alertTemplate!.ShowAlert(alertInfo, throwExceptionWhenTextExceed);
        }
    }

    /// <summary>
    /// Show an alert created from an <see cref="ElrivioAlertInfo"/>.
    /// </summary>
    /// <param name="xafApplication">The XAF Application</param>
    /// <param name="alertInfo"><inheritdoc cref="ElrivioAlertInfo"/></param>
    /// <param name="formID">WinForm Specific. Defines where alert is shown.</param>
    /// <param name="throwExceptionWhenTextExceed">Set to <see langword="false"/> if you want to disable exception when the description exceed maxlength.</param>
    public static void ShowAlert(this XafApplication xafApplication, ElrivioAlertInfo alertInfo, string formID, bool throwExceptionWhenTextExceed = true)
    {
        if (xafApplication.TryConvertToAlertTemplate(out IAlertControlSupported? alertTemplate))
        {
            alertTemplate!.ShowAlert(alertInfo, formID, throwExceptionWhenTextExceed);
        }
    }
    #endregion
}
