using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win;
using VELTETOR.Enterprise.Xaf.Win;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise;

/// <summary>
/// Extension for XAF application.
/// </summary>
public static class XafApplicationExtensionWin
{
    /// <summary>
    /// Return current XAF application as ELRIVIO WinForm XAF application.
    /// </summary>
    public static BaseWinApplication ToElrivioXafWinApplication(this XafApplication application)
    {
        // Throws unless the application is a BaseWinApplication; never returns null for a non-null
        // argument of that type.
        return ElrivioArgumentException.ThrowIfNotType<BaseWinApplication>(application);
    }
}
