/*
 * Shows a message in a modal popup, using an instance of this class as the detail view's object.
 * The OK/Cancel Show overloads fill in defaults and end in the overload taking ShowViewParameters,
 * which builds the view, attaches a DialogController wired to the callbacks and shows it.
 * ShowYesNo forwards to ShowYesNoCancel, which stores three callbacks on the object and shows it
 * without a dialog controller. Both paths skip the popup when the application's type name contains
 * "XAFAspNetApplication".
 */
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Persistent.Impl.UI;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents;

/// <summary>
/// Domain component for showing simple popup dialogs in XAF.
/// </summary>
[DomainComponent]
[ImageName("Action_AboutInfo")]
[RemoveXafView(RemoveViewType.ShowInDashboard)]
public class IndependentMessageBox
{
    [Size(-1)]
    [StringPropertyEditorOptions(DrawBorders = false)]
    public string Message { get; }

    [VisibleInDetailView(false)]
    public string Name { get; }

    #region Factory methods

    /// <summary>
    /// Private, so instances come only from CreateInstance or the static show methods; Name carries
    /// the caption and is hidden in the detail view.
    /// </summary>
    private IndependentMessageBox(string message, string caption)
    {
        Message = message;
        Name = caption;
        IsYeNoCancelVariant = false;
    }

    public static IndependentMessageBox CreateInstance(string message, string caption)
    {
        return new IndependentMessageBox(message, caption);
    }

    #endregion

    #region YesNo version

    [Browsable(false)]
    public bool IsYeNoCancelVariant { get; private set; }

    [Browsable(false)]
    public Action? YesButtonAction { get; private set; }

    [Browsable(false)]
    public Action? NoButtonAction { get; private set; }

    [Browsable(false)]
    public Action? CancelButtonAction { get; private set; }

    public static void ShowYesNo(XafApplication app, string message, Action yesButtonAction, Action noButtonAction, string? caption = null)
    {
        ShowYesNoCancel(app, message, yesButtonAction, noButtonAction, null, caption);
    }

    public static void ShowYesNoCancel(XafApplication app, string message, Action yesButtonAction, Action noButtonAction, Action? cancelButtonAction, string? caption = null)
    {
        // On such an application nothing is shown and none of the callbacks runs.
        if (app.GetType().Name.Contains("XAFAspNetApplication"))
        {
            return;
        }

        // Only null falls back to the application name; an empty caption is kept as it is.
        if (caption == null)
        {
            caption = app.ApplicationName;
        }

        IObjectSpace objectSpace = app.CreateObjectSpace();
        // The callbacks are only stored on the object; nothing in this method invokes them.
        IndependentMessageBox message2 = new IndependentMessageBox(message, caption)
        {
            IsYeNoCancelVariant = true,
            YesButtonAction = yesButtonAction,
            NoButtonAction = noButtonAction,
            CancelButtonAction = cancelButtonAction
        };
        ShowViewParameters showViewParameters = new ShowViewParameters
        {
            CreatedView = app.CreateDetailView(objectSpace, message2),
            Context = TemplateContext.PopupWindow,
            TargetWindow = TargetWindow.NewModalWindow,
            NewWindowTarget = NewWindowTarget.Separate
        };
        // ShowViewSource receives a null frame and a null action, so the popup has no source
        // frame.
        app.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(null!, null!));
    }

    #endregion YesNo version

    #region Universal OK-Cancel version

    public static void Show(XafApplication app, ShowViewParameters svp, string message, Action? okMethod, string okActionCaption, Action? cancelMethod, string cancelActionCaption, string caption)
    {
        // On that application type the OK callback runs at once, as if accepted, and the cancel
        // callback never runs.
        if (app.GetType().Name.Contains("XAFAspNetApplication"))
        {
            okMethod?.Invoke();
            return;
        }

        // Every overload passes a non-null caption, string.Empty when none is given, so this
        // fallback applies only when a caller passes null directly; for example, Show(app,
        // "Saved") ends with an empty caption.
        if (caption == null)
        {
            caption = app.ApplicationName;
        }

        IObjectSpace objectSpace = app.CreateObjectSpace();
        IndependentMessageBox messageBoxIdentif = new IndependentMessageBox(message, caption);
        svp.CreatedView = app.CreateDetailView(objectSpace, messageBoxIdentif);

        // Creates DialogController - OK/Cancel buttons.
        DialogController dialogController = app.CreateController<DialogController>();
        // Empty captions keep the DialogController's default button texts.
        if (!string.IsNullOrEmpty(okActionCaption))
        {
            dialogController.AcceptAction.Caption = okActionCaption;
        }
        if (!string.IsNullOrEmpty(cancelActionCaption))
        {
            dialogController.CancelAction.Caption = cancelActionCaption;
        }

        // okMethod may be null, as with Show(app, message); accepting then runs no callback.
        dialogController.Accepting += (object _, DialogControllerAcceptingEventArgs e) =>
        {
            okMethod?.Invoke();
        };

        if (cancelMethod == null)
        {
            // With no cancel callback the Cancel button is deactivated, keyed by the action's own
            // id, leaving only OK.
            dialogController.CancelAction.Active.SetItemValue(dialogController.CancelAction.Id, false);
        }
        else
        {
            dialogController.Cancelling += (object _, EventArgs e) =>
            {
                cancelMethod();
            };
        }

        // The view, context and window targets already in svp are overwritten, while controllers
        // are appended to any the caller added.
        svp.Controllers.Add(dialogController);

        svp.Context = TemplateContext.PopupWindow;
        svp.TargetWindow = TargetWindow.NewModalWindow;
        svp.NewWindowTarget = NewWindowTarget.Separate;
        app.ShowViewStrategy.ShowView(svp, new ShowViewSource(null!, null!));
    }

    /// <summary>
    /// Creates fresh ShowViewParameters and forwards them; the remaining overloads chain down to
    /// this one or to the svp overload, filling in empty captions and null callbacks.
    /// </summary>
    public static void Show(XafApplication app, string message, Action? okMethod, string okActionCaption, Action? cancelMethod, string cancelActionCaption, string caption)
    {
        ShowViewParameters svp = new ShowViewParameters();
        Show(app, svp, message, okMethod, okActionCaption, cancelMethod, cancelActionCaption, caption);
    }

    public static void Show(XafApplication app, string message, Action okMethod, string okActionCaption, Action? cancelMethod, string cancelActionCaption)
    {
        Show(app, message, okMethod, okActionCaption, cancelMethod, cancelActionCaption, string.Empty);
    }

    public static void Show(XafApplication app, ShowViewParameters svp, string message, Action okMethod, Action cancelMethod)
    {
        Show(app, svp, message, okMethod, string.Empty, cancelMethod, string.Empty, string.Empty);
    }

    public static void Show(XafApplication app, string message, Action okMethod, Action? cancelMethod)
    {
        Show(app, message, okMethod, string.Empty, cancelMethod, string.Empty);
    }

    public static void Show(XafApplication app, string message, Action okMethod, Action cancelMethod, string caption)
    {
        Show(app, message, okMethod, string.Empty, cancelMethod, string.Empty, caption);
    }

    public static void Show(XafApplication app, string message, Action okMethod, string caption)
    {
        // Passes a null cancel callback, so the dialog shows only OK.
        Show(app, message, okMethod, null, null!, string.Empty, caption);
    }

    public static void Show(XafApplication app, string message, Action okMethod)
    {
        Show(app, message, okMethod, string.Empty, null!, string.Empty);
    }

    public static void Show(XafApplication app, string message)
    {
        // No callbacks at all: a plain message with a single OK button and an empty caption.
        Show(app, message, null!, string.Empty, null!, string.Empty);
    }

    public static void Show(XafApplication app, string message, string caption)
    {
        Show(app, message, null!, string.Empty, null!, string.Empty, caption);
    }

    #endregion Universal OK-Cancel version
}
