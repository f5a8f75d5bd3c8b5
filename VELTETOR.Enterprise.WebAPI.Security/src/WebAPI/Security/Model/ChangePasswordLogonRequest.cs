/*
 * Logon request body that also carries the new password for a password change.
 */
namespace VELTETOR.Enterprise.WebAPI.Security.Model;

public class ChangePasswordLogonRequest : LogonRequest {
    public string NewPassword { get; set; }
}
