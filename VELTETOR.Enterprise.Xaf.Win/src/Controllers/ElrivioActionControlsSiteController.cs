/*
 * Gives custom single-choice actions their own bar controls and attaches a super tooltip to every
 * bound action control through a shared action manager. The three handlers are subscribed in
 * OnActivated and removed in OnDeactivated. Creation runs first: the add handler skips actions
 * whose id already has a control, and builds the control itself for single-choice actions set to
 * show an image only for the selected item. The bind handler then sets the combo box's drop-down
 * rows and image. For the "Import" category, the customize handler also shows or hides the main
 * window's import bar link.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils;
using VELTETOR.Enterprise.Xaf.Win.Actions;
using VELTETOR.Enterprise.Xaf.Win.Templates;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Persistent.Impl;
using DevExpress.ExpressApp.Templates.ActionControls;
using DevExpress.ExpressApp.Actions;


namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

public class ElrivioActionControlsSiteController : ActionControlsSiteController
{
    private WinActionManager ActionManager { get; set; }

    #region Controller Events

    protected override void OnActivated()
    {
        base.OnActivated();

        // The manager has to be set before the handlers are subscribed, because the bind and
        // customize handlers call it for every action.
        ActionManager = WinActionManager.GetActionManagerInstance();

        CustomizeContainerActions += ActionControlsSiteController_CustomizeContainerActions;
        CustomBindActionControlToAction += ActionControlsSiteController_CustomBindActionControlToAction;
        CustomAddActionControlToContainer += ActionControlsSiteController_CustomAddActionControlToContainer;
    }

    protected override void OnDeactivated()
    {
        base.OnDeactivated();

        CustomizeContainerActions -= ActionControlsSiteController_CustomizeContainerActions;
        CustomBindActionControlToAction -= ActionControlsSiteController_CustomBindActionControlToAction;
        CustomAddActionControlToContainer -= ActionControlsSiteController_CustomAddActionControlToContainer;
    }

    #endregion

    #region EventHandler

    private void ActionControlsSiteController_CustomAddActionControlToContainer(object sender, CustomAddActionControlEventArgs e)
    {
        if (e.Container is not null)
        {
            // Avoiding duplicate action control creation.
            if (e.Container.FindActionControl(e.Action.Id) is not null)
            {
                // Setting Handled keeps the base controller from adding a second control for the
                // same action id.
                e.Handled = true;
                return;
            }

            if (e.Action is ElrivioSingleChoiceAction singleChoiceAction)
            {
                if (singleChoiceAction.Options.ShowImageOnlyForSelectedItem)
                {
                    // Only the control being added to the container matters here. Setting Handled
                    // afterwards stops the default path from adding another control.
                    _ = ((IActionControl)e.Container.AddSingleChoiceActionControl(e.Action.Id,
                        singleChoiceAction.IsHierarchical(),
                        singleChoiceAction.ItemType)).NativeControl as BarEditItem;
                    e.Handled = true;
                }
            }
        }
    }

    private void ActionControlsSiteController_CustomBindActionControlToAction(object sender, CustomBindEventArgs e)
    {
        if (e.Action is ElrivioSingleChoiceAction singleChoiceAction)
        {
            if (e.ActionControl?.NativeControl is BarEditItem barEditItem
                && barEditItem.Edit is RepositoryItemComboBox singleChoiceBarEditItem)
            {
                // Only positive values are applied: a limit of 8 gives 8 visible rows, while null
                // or 0 keeps the combo box's default.
                if (singleChoiceAction.Options.DropDownRowsMaxCount is int dropDownRowsMaxCount
                    && dropDownRowsMaxCount > 0)
                    singleChoiceBarEditItem.DropDownRows = dropDownRowsMaxCount;

                if (singleChoiceAction.Options.ShowImageOnlyForSelectedItem)
                    singleChoiceBarEditItem.ContextImageOptions.AssignSmallImage(singleChoiceAction.ImageName);
            }
        }

        // This runs for every action, not only single-choice ones, so each bound control gets its
        // tooltip.
        ActionManager.BindSuperToolTipToAction(e.Action, e.ActionControl.NativeControl);
    }

    private void ActionControlsSiteController_CustomizeContainerActions(object sender, CustomizeContainerActionsEventArgs e)
    {
        if (e.Category == "Import")
        {
            if (Application.MainWindow?.Template is IImportFrameTemplate mainWindowFrame)
            {
                // The link is visible only if at least one container action passes its permission
                // check. An empty container gives false and hides the link.
                var importActionsAvailabilityState = e.ContainerActions.Count > 0 && e.ContainerActions.Any(r => r.HasActionPermission());
                mainWindowFrame.SetImportBarItemLinkVisibleState(importActionsAvailabilityState);
            }
        }

        // Every category, including "Import", is then passed on to the shared manager.
        ActionManager.CustomizeContainerActions(sender, e, Application);
    }

    #endregion
}
