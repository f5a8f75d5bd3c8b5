/*
 * Completes the startup wizard shown as the ElrivioStartupWizard detail view. The Complete action
 * validates the wizard for the Save context, runs its Execute against the view's object space and
 * commits. It then marks startup configuration as done on XAF authentication, allows and closes
 * the window, and starts the splash screen. On activation the frame's WinModificationsController
 * is turned off, and the process exits when the current user is "sysadmin". After view controls
 * are created, immediate validation runs and the splash screen stops.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

using DevExpress.ExpressApp;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Persistent.Impl.Security.CustomAuthentication;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Win.Logic;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xaf.Security;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Utils;
using System;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Controllers.Base;
using DevExpress.Persistent.Validation;
using System.Windows.Forms;



public class WizardViewController : ElrivioWinViewController
{
    /// <summary>
    /// Returns false, so this controller's actions are left out of the permission lookup.
    /// </summary>
    public override bool ShowActionsInPermissionLookup
    {
        get
        {
            return false;
        }
    }
    public ElrivioSimpleAction CompleteWizardAction{get;private set;}

    public WizardViewController()
    {
        TargetObjectType = typeof(ElrivioStartupWizard);
        TargetViewType = ViewType.DetailView;
    }

    protected override void CreateActionsCore(XafActionFactory factory)
    {
        base.CreateActionsCore(factory);
        CompleteWizardAction = factory.CreateSimpleAction("CompleteWizardAction", SecurityMode.Disabled)
            .SetCaption("Complete")
            .SetCategory("PopupActions")
            .WithoutSavedObjectSpaceCriteria()
            .OnExecute(CompleteWizardActionOnExecute)
            .Build();
    }

    private void CompleteWizardActionOnExecute(SimpleExecuteContext context)
    {
        // Validate, execute and commit run in this order. If any of them throws, the
        // authentication flag, the window close and the splash start below never happen.
        ObjectSpace.ElrivioUnitOfWork.ValidateTargetObjects([View.CurrentObject], DefaultContexts.Save.ToString());
        GetCurrentObject<ElrivioStartupWizard>().Execute(ObjectSpace);
        ObjectSpace.CommitChanges();

        if (Application.Security is ElrivioSecurityStrategy strategy && strategy.Authentication is XAFAuthentication xafAuthentication)
            xafAuthentication.IsStartupConfigurationExecuted = true;

        // The static flag is set before Close, so it is already true while the window closes.
        GeneralWinMainWindowController.CanCloseWindow = true;
        ((Form)Frame.Template).Close();

        if (Application is ISupportSplashScreen supportSplashScreen)
            supportSplashScreen.StartSplash();
    }

    protected override void OnActivated()
    {
        base.OnActivated();
        // The entry is keyed by a fixed string and stays false for as long as this frame is in
        // use.
        Frame.GetController<WinModificationsController>().Active["Disabled in WizardViewController.cs"] = false;

        CheckSysAdmin();
    }

    protected override void OnViewControlsCreated()
    {
        base.OnViewControlsCreated();

        var generalWinViewLogic = GetViewLogic<GeneralWinViewLogic>();

        // Both the view logic and its ImmediateValidation may be null, and the null-conditional
        // calls then skip validation.
        generalWinViewLogic?.ImmediateValidation?.Validate(DefaultContexts.Save.ToString());
        if (Application is ISupportSplashScreen supportSplashScreen)
            supportSplashScreen.StopSplash();
    }

    private void CheckSysAdmin()
    {
        const string sysadmin = "sysadmin";
        var user = ObjectSpace.GetCurrentUsername();
        // Only an exact, case-sensitive match on "sysadmin" triggers the message, after which the
        // process ends with exit code 1.
        if (user == sysadmin)
        {
            const string admin = "admin";
            var message = string.Format(
                LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_WizardViewController_CheckSysAdmin_NoAdminPermission,
                sysadmin, admin);
            IndependentMessageBox.Show(Application, message);
            Environment.Exit(1);
        }

    }
}
