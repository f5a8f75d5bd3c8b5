using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise;

/// <summary>
/// The <see cref="SystemSetup"/> configuration views read from a session or unit of work; each
/// throws like <see cref="SystemSetup.GetConfiguration"/> when the record is missing.
/// </summary>
public static class SystemSetupExtension
{
    public static IAuthenticationConfiguration GetAuthenticationConfiguration(this IElrivioDataAccessor accessor)
    {
        return SystemSetup.GetAuthenticationConfiguration(accessor);
    }

    public static IDmsConfiguration GetDmsConfiguration(this IElrivioDataAccessor accessor)
    {
        return SystemSetup.GetDmsConfiguration(accessor);
    }

    public static IMailConfiguration GetMailConfiguration(this IElrivioDataAccessor accessor)
    {
        return SystemSetup.GetMailConfiguration(accessor);
    }

    public static IPasswordConfiguration GetPasswordConfiguration(this IElrivioDataAccessor accessor)
    {
        return SystemSetup.GetPasswordConfiguration(accessor);
    }
}
