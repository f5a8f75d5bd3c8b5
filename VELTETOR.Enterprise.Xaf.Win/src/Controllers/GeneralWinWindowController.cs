/*
 * Applies configured per-action access rules to the actions in the main window for the current
 * permission-policy user. On activation it processes the controllers that are not view
 * controllers. It then subscribes so that view controllers are processed each time they activate.
 * For each action it clears earlier user rules and validates every applicable rule criterion
 * against a target object type. It registers the valid rules and copies the combined criteria
 * string into the action's TargetObjectsCriteria. Invalid criteria are gathered into one report,
 * which is shown as a warning alert with a details button.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Actions;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using VELTETOR.Enterprise.UI.Alert;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo.Data.Filtering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

public class GeneralWinWindowController : ElrivioWindowController
{
    public GeneralWinWindowController()
    {
        // Limits this controller to the main window's frame.
        TargetWindowType = WindowType.Main;
    }

    protected override void OnActivated()
    {
        base.OnActivated();
        UpdateActionsByRules();
    }

    public void UpdateActionsByRules()
    {
        var application = Application as BaseWinApplication;
        if (application != null && application.ActionRules.Count > 0)
        {
            var currentUser = application.GetCurrentUserFromSecurity() as PermissionPolicyUser;
            if (currentUser != null)
            {
                // The subscription happens only when rules exist and a permission-policy user is
                // found. View controllers are handled later in the handler, because this pass
                // takes only non-view controllers.
                Frame.ViewControllersActivated += Frame_ViewControllersActivated;
                var controllers = Frame.Controllers.Values.Where(x => x is not ViewController);
                // nameof(OnActivated) serves as the alerter id, which keeps this alert apart from
                // the one raised for view controllers.
                UpdateActionsByRulesCore(application, currentUser, controllers, nameof(OnActivated));
            }
        }
    }

    private void UpdateActionsByRulesCore(BaseWinApplication application, PermissionPolicyUser currentUser, IEnumerable<Controller> controllers, string alerterId)
    {
        StringBuilder? builder = null;
        var actionRules = application.ActionRules;
        foreach (var controller in controllers)
        {
            foreach (var action in controller.Actions)
            {
                var tag = action.GetActionTag();
                // Clearing before registering stops repeated passes from piling up user rules on
                // the same tag, and it resets actions that have no matching rules.
                tag.ActionCriteria.ClearUserRules();
                if (actionRules.TryGetValue(action.Id, out var rules))
                {
                    var isErrorHeaderPrinted = false;
                    // Falls back to PersistentBase when neither the view nor the action gives a
                    // concrete type, so validation always has a type to check against.
                    var objectType = GetTargetObjectType(action) ?? typeof(PersistentBase);
                    var viewController = controller as ViewController;
                    foreach (var actionRule in rules.Where(x => IsRuleValid(x, viewController)))
                    {
                        // A criterion that fails validation for objectType returns IsValid false
                        // and goes into the report instead of being registered.
                        var result = currentUser.Session.ValidateCriteria(objectType, actionRule.Criteria, false);
                        if (result.IsValid)
                        {
                            tag.ActionCriteria.RegisterUserRule(result.CriteriaString, actionRule.Message, result.Criteria);
                        }
                        else
                        {
                            if (builder == null)
                            {
                                builder = new StringBuilder(100);
                            }
                            // The action header is written once per action, before its first
                            // invalid rule, and a blank line separates it from the block of an
                            // earlier action.
                            if (!isErrorHeaderPrinted)
                            {
                                if (builder.Length > 0)
                                {
                                    builder.AppendLine();
                                }
                                builder.AppendLine("-------------------------------------------------------------");
                                builder.AppendLine($"{action.Caption} ({action.Id})");
                                builder.AppendLine("-------------------------------------------------------------");
                                isErrorHeaderPrinted = true;
                            }
                            builder.AppendLine(LocalizationResource.Message);
                            builder.AppendLine(actionRule.Message);
                            builder.AppendLine();
                            builder.AppendLine(LocalizationResource.ErrorColon);
                            builder.AppendLine(result.Exception?.Message);
                            builder.AppendLine();
                        }
                    }
                }
                // Assigns only when the combined string differs, so an unchanged criteria value is
                // not set again.
                if (action.TargetObjectsCriteria != tag.ActionCriteria.CriteriaInString)
                {
                    action.TargetObjectsCriteria = tag.ActionCriteria.CriteriaInString;
                }
            }
        }
        // The null-conditional makes this false when no rule failed, so no alert appears.
        if (builder?.Length > 0)
        {
            var alert = ElrivioAlertInfo.CreateWarning(LocalizationResource.SomeActionAccessRulesAreInvalidContactYourAdministrator);
            var button = ElrivioAlertButton.CreateInfoButton(LocalizationResource.ShowMoreInformation, () =>
            {
                // The lambda captures builder, so the full report is built into text only when the
                // button is clicked.
                IndependentMessageBox.Show(application, builder.ToString());
            }, false);
            alert.Buttons.Add(button);
            application.ShowAlert(alert, alerterId, true);
        }
    }

    /// <summary>
    /// A rule with no target type always applies. A typed rule applies only when its type is valid
    /// and the view's object type equals it or derives from it. Non-view controllers pass null, so
    /// typed rules are skipped for them.
    /// </summary>
    private bool IsRuleValid(ActionRule rule, ViewController? viewController)
    {
        if (rule.TargetObjectType != null)
        {
            if (!rule.TargetObjectType.IsValid || viewController?.View?.ObjectTypeInfo == null || !rule.TargetObjectType.SystemType.IsAssignableFrom(viewController.View.ObjectTypeInfo.Type))
            {
                return false;
            }
        }
        return true;
    }
    private void Frame_ViewControllersActivated(object sender, EventArgs e)
    {
        var application = Application as BaseWinApplication;
        if (application != null && application.ActionRules.Count > 0)
        {
            var currentUser = application.GetCurrentUserFromSecurity() as PermissionPolicyUser;
            if (currentUser != null)
            {
                var controllers = Frame.Controllers.Values.OfType<ViewController>();
                // A separate alerter id keeps this alert apart from the one raised by the
                // activation pass.
                UpdateActionsByRulesCore(application, currentUser, controllers, "ViewControllers");
            }
        }
    }

    /// <summary>
    /// The view's object type takes precedence over the action's own TargetObjectType. An interface
    /// target type yields null, and the caller then uses PersistentBase.
    /// </summary>
    private Type? GetTargetObjectType(ActionBase action)
    {
        if (action.Controller is ViewController viewController && viewController.View != null)
        {
            return viewController.View.ObjectTypeInfo?.Type;
        }
        if (action.TargetObjectType != null && !action.TargetObjectType.IsInterface)
        {
            return action.TargetObjectType;
        }
        return null;
    }
}
