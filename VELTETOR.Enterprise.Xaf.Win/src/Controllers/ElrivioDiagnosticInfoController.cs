/*
 * Extends the base diagnostic-info controller with an icon for the security diagnostic item and
 * its own rules for when the diagnostic action is active. The Active state is computed from an
 * app-settings flag and from the application model options. It is computed on activation and again
 * whenever the desktop settings popup is executed. The settings action is looked up from this
 * frame and from the main window. Its Execute handler is attached on activation and detached on
 * deactivation.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ModelOptions;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

public class ElrivioDiagnosticInfoController : DiagnosticInfoController, IElrivioController
{
    public bool OnlyForSysAdmin => false;

    public bool IsExcludedFromApplication => false;

    public bool ShowActionsInPermissionLookup => false;


    private PopupWindowShowAction? ShowOptionsActionFrame { get; set; }

    private PopupWindowShowAction? ShowOptionsActionMainWindow { get; set; }


    public ElrivioDiagnosticInfoController() : base()
    {
        // Subscribing in the constructor means items added or replaced at any later time also pass
        // through the icon rule.
        DiagnosticInfo.ItemsChanged += DiagnosticInfo_ItemsChanged;
    }


    private void DiagnosticInfo_ItemsChanged(Object? sender, ItemsChangedEventArgs e)
    {
        if (e.ChangedItemsInfo is not null)
        {
            foreach (KeyValuePair<object, ChoiceActionItemChangesType> item in e.ChangedItemsInfo)
            {
                // Removals are ignored, because only added, changed or replaced items can still be
                // missing an icon.
                if (item.Value == ChoiceActionItemChangesType.Add
                    || item.Value == ChoiceActionItemChangesType.Change
                    || item.Value == ChoiceActionItemChangesType.Replace)
                {
                    ChoiceActionItem? action = item.Key as ChoiceActionItem;

                    // Only the item with id "Security Diagnostic" and no image set is changed. An
                    // item that already has an image keeps it.
                    if (action != null
                        && String.IsNullOrWhiteSpace(action.ImageName)
                        && action.Id == "Security Diagnostic")
                    {
                        action.ImageName = "Action_DiagnosticInfo_SecurityDiagnostic";
                    }
                }
            }
        }
    }


    protected override void OnActivated()
    {
        base.OnActivated();
        RefreshActiveStatus();

        // GeneralWinMainWindowController may sit on this frame, on the main window, or on neither.
        // Each lookup is null-safe, and each found action is hooked separately.
        ShowOptionsActionFrame = this.Frame.GetController<GeneralWinMainWindowController>()
            ?.ShowDesktopApplicationSettingsAction;

        ShowOptionsActionMainWindow = this.Application.MainWindow
            ?.GetController<GeneralWinMainWindowController>()
            ?.ShowDesktopApplicationSettingsAction;

        if (ShowOptionsActionFrame is not null)
        {
            ShowOptionsActionFrame.Execute += ShowOptionsAction_Execute;
        }

        if (ShowOptionsActionMainWindow is not null)
        {
            ShowOptionsActionMainWindow.Execute += ShowOptionsAction_Execute;
        }
    }


    protected override void OnDeactivated()
    {
        // The same handler is detached from both actions and the references are cleared, so a
        // later activation attaches the handler anew instead of adding a second one.
        if (ShowOptionsActionFrame is not null)
        {
            ShowOptionsActionFrame.Execute -= ShowOptionsAction_Execute;
            ShowOptionsActionFrame = null;
        }

        if (ShowOptionsActionMainWindow is not null)
        {
            ShowOptionsActionMainWindow.Execute -= ShowOptionsAction_Execute;
            ShowOptionsActionMainWindow = null;
        }

        base.OnDeactivated();
    }


    /// <summary>
    /// Runs after the settings popup is executed, so a settings change takes effect without
    /// reopening the view.
    /// </summary>
    private void ShowOptionsAction_Execute(Object? sender, PopupWindowShowActionExecuteEventArgs e)
    {
        RefreshActiveStatus();
    }


    public void RefreshActiveStatus()
    {
        // if diagnot info is not visible using config setting "EnableDiagnosticActions"
        this.DiagnosticInfo.Active.SetItemValue("EnableDiagnosticActions in appsettings",
            AppConfigManager.GetAppSettings(true).GetBoolean("EnableDiagnosticActions", true));

        // if application model setting "IsDiagnosticInfoEnabled" is false
        this.DiagnosticInfo.Active.SetItemValue("IModelDiagnosticInfo.IsDiagnosticInfoEnabled",
            (Application?.Model.Options as IModelDiagnosticInfo)?.IsDiagnosticInfoEnabled != false);

        // Removing this key leaves only the two entries set above to decide the action's activity.
        this.DiagnosticInfo.Active.RemoveItem("Diagnostic enabled in config file");
    }
}
