/*
 * Logon request body holding a username, a password and an Identifier value.
 */
namespace VELTETOR.Enterprise.WebAPI.Security.Model;

public class LogonRequest {
    public string Username { get; set; }
    public string Password { get; set; }
    public string Identifier { get; set; }
}
