namespace VELTETOR.Enterprise;

using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using DevExpress.ExpressApp;

/// <summary>
/// Xpo (Object DataBase) specific extension methods
/// </summary>
public static partial class XafApplicationExtension
{
    #region ObjectSpace Methods
    public static IElrivioObjectSpace CreateElrivioObjectSpace(this XafApplication xafApplication)
    {
        // The object space is created for NotificationTemplate so that the data layer for that
        // type is chosen; the result is then wrapped as an IElrivioObjectSpace.
        return xafApplication.CreateObjectSpace(typeof(NotificationTemplate)).ToElrivioObjectSpace();
    }
    #endregion
}
