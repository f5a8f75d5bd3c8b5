/*
 * Holds the feature name that gates the authentication operations controller, and the value of
 * that name equals its own identifier.
 */
namespace VELTETOR.Enterprise.WebAPI.Security;

public static class SecurityApiConstants
{
    public const string AuthenticationOperationsFeature = nameof(AuthenticationOperationsFeature);
}
