/*
 * Extends the logon password-change parameters with a validation step that produces an HTML
 * message. Validate builds the message from the new and confirmed passwords and the current user's
 * password rules, and records the outcome in IsNewPasswordValid. A PropertyChanged handler clears
 * the message when either password changes.
 */
using System.ComponentModel;
using System.Text;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Security;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Persistent.Impl.Security;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.Validation;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents;

[DomainComponent]
[TypeId("3eb3e222-2922-4c9e-842a-adcf68a3b221")]
[RemoveXafView(RemoveViewType.ShowInDashboard)]
public class ElrivioChangePasswordParameters : ChangePasswordOnLogonParameters, IElrivioNonPersistentObject
{
    #region Logic
    private string? _validationMessage;
    public string? ValidationMessage
    {
        get
        {
            return _validationMessage;
        }
        set
        {
            _validationMessage = value;
            // Raises the notification on every set, even when the value is unchanged; the handler
            // ignores this property's name, so setting it from the handler does not recurse.
            RaisePropertyChanged(nameof(ValidationMessage));
        }
    }
    #endregion

    #region Non XAF logic
    [Browsable(false)]
    [MemberDesignTimeVisibility(false)]
    public ElrivioTypeInfo TypeInfo { get; }
    
    [Browsable(false)]
    [MemberDesignTimeVisibility(false)]
    public IElrivioUnitOfWork UnitOfWork { get; }
    
    [Browsable(false)]
    [MemberDesignTimeVisibility(false)]
    public bool IsNewPasswordValid { get; set; }

    public IElrivioSession ElrivioSession => UnitOfWork;
    #endregion
    
    #region Domain component boilerplate

    public ElrivioChangePasswordParameters(IElrivioUnitOfWork uow)
    {
        UnitOfWork = uow;
        TypeInfo = XpoCache.FindTypeInfo(typeof(ElrivioChangePasswordParameters));

        // Subscribed in the constructor so the message clearing applies for the object's whole
        // lifetime.
        PropertyChanged += ElrivioChangePasswordParameters_PropertyChanged;
    }

    #endregion
    
    #region "Domain logic"
    public void Validate()
    {
        ValidationMessage = GetValidationMessage();
    }
    
    /// <summary>
    /// Treats null and "" as equal: (null, "") gives true and ("a", null) gives false; other inputs
    /// use ordinal string equality.
    /// </summary>
    private bool PasswordsAreEqual(string? newValue, string? confirmValue)
    {
        if (string.IsNullOrEmpty(newValue) && string.IsNullOrEmpty(confirmValue))
        {
            return true;
        }
        return newValue == confirmValue;
    }
    
    private string GetValidationMessage()
    {
        PermissionPolicyUser user = ElrivioSecuritySystemImpl.GetCurrentUserFromDatabase(UnitOfWork, true);

        ValidationErrors validationError = new ValidationErrors();
        
        if (!PasswordsAreEqual(NewPassword, ConfirmPassword))
        {
            // "New passwords didn't match"
            string mismatchMessage = LocalizationResource.PasswordsDoNotMatch;
            validationError.Add(mismatchMessage);
        }
        
        // Validator errors are added after any mismatch message, so one call can report both.
        foreach (string errorMsg in ElrivioPasswordValidator.Validate(user, NewPassword))
        {
            validationError.Add(errorMsg);
        }
        
        if (validationError.Count == 0)
        {
            IsNewPasswordValid = true;
            return string.Empty;
        }

        // Builds a red header followed by one "<br> - error" line per error; for example, a
        // mismatch plus one policy error gives three lines of HTML spans.
        StringBuilder message = new StringBuilder(250);

        string newPasswordHeader = LocalizationResource.NewPasswordIsNotValid;
        
        message.AppendLine($"<span style='color: red'>{newPasswordHeader}</span>");
        
        foreach (string i in validationError)
        {
            message.AppendLine($"<br><span style='color: red'> - {i}</span>");
        }

        IsNewPasswordValid = false;
            
        return message.ToString();
    }
    
    private void ElrivioChangePasswordParameters_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only edits to the two password fields clear the message; IsNewPasswordValid keeps its
        // last value until Validate runs again.
        if (e.PropertyName is nameof(NewPassword) or nameof(ConfirmPassword))
        {
            ValidationMessage = null;
        }
    }

    #endregion
}
