/*
 * Collects the administrator login and password during first-time startup and applies them.
 * Validation rules on the class and its properties run in the Save context. Execute marks startup
 * configuration as done, loads the current user into the given object space, assigns the new user
 * name and password, and then calls the ExecuteCore hook for subclasses.
 */
using System.Diagnostics.CodeAnalysis;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Persistent.Impl.UI;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents;

/// <summary>
/// InvertResult makes the rule fail when the criterion "passwords differ" is true; with
/// SkipNullOrEmptyValues false, empty values are compared too, so one empty and one filled password
/// also fail.
/// </summary>
[RuleCriteria("StartupWizardPage_Porovnání_hesel_nesouhlasí", DefaultContexts.Save, "AdminPage_Password != AdminPage_PasswordVerify", "Porovnání hesel nesouhlasí.", UsedProperties = "AdminPage_Password, AdminPage_PasswordVerify", InvertResult = true, SkipNullOrEmptyValues = false)]
[DomainComponent]
[TypeId("0fac1658-fc5d-4a52-b1b9-ad71986d7e1b")]
[RemoveXafView(RemoveViewType.ShowInDashboard)]
public class ElrivioStartupWizard : BaseNonPersistentClass, IDisabledRefreshAction
{
    [Size(255)]
    [RuleRequiredField("StartupWizardPage_AdminPage_Login_Je_požadován_login_uživatele",
        DefaultContexts.Save, "Je požadován login uživatele.")]
    public string? AdminPage_Login
    {
        get
        {
            return adminPage_login;
        }
        set
        {
            // The value passes through TrimToEmptyString before it is stored, and the backing
            // field starts as string.Empty.
            SetPropertyValue(nameof(AdminPage_Login), ref adminPage_login, value.TrimToEmptyString());
        }
    }

    [Size(255)]
    [NullValue("")]
    [RuleRequiredField("StartupWizardPage_AdminPage_Password_Je_požadováno_heslo_uživatele",
        DefaultContexts.Save, "Je požadováno heslo uživatele.")]
    public string? AdminPage_Password
    {
        get
        {
            return adminPage_password;
        }
        set
        {
            SetPropertyValue(nameof(AdminPage_Password), ref adminPage_password, value);
        }
    }

    [Size(255)]
    [NullValue("")]
    [RuleRequiredField("StartupWizardPage_AdminPage_PasswordVerify_Je_požadováno_zopakování_heslo_uživatele",
        DefaultContexts.Save, "Je požadováno zopakování heslo uživatele.")]
    public string? AdminPage_PasswordVerify
    {
        get
        {
            return AdminPage_passwordVerify;
        }
        set
        {
            SetPropertyValue(nameof(AdminPage_PasswordVerify), ref AdminPage_passwordVerify, value);
        }
    }


    public ElrivioStartupWizard(Session session)
        : base(session)
    {
    }

    private string? adminPage_login = string.Empty;
    private string? adminPage_password;
    private string? AdminPage_passwordVerify;

    /// <summary>
    /// Runs no validation and commits nothing itself, leaving the changes pending in the object
    /// space; GetObject makes the user edits apply to the instance owned by that object space.
    /// </summary>
    public void Execute(IElrivioObjectSpace objectSpace)
    {
        GeneralSystemInfo.Create(objectSpace.ElrivioUnitOfWork, false).IsStartupConfigurationExecuted = true;
        PermissionPolicyUser currentUser = objectSpace.GetObject(ElrivioSecuritySystemImpl.GetCurrentUserFromDatabase(objectSpace.ElrivioUnitOfWork, true))!;
        currentUser.UserName = AdminPage_Login!;
        currentUser.SetPassword(AdminPage_Password!);
        ExecuteCore(currentUser);
    }

    /// <summary>
    /// An empty hook called after the user name and password are set; subclasses add further
    /// startup work here.
    /// </summary>
    protected virtual void ExecuteCore(PermissionPolicyUser currentUser)
    {
    }
}
