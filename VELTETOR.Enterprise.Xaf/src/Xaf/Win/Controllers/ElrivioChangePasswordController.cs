/*
 * Change-password controller that joins the Elrivio controller interface, marking itself as
 * system-admin only and excluded from the application. It also exposes a static pass-through to
 * BaseManagePasswordController.TryGetCanEditPasswordProperty.
 */
using DevExpress.Data;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Validation;
using VELTETOR.Enterprise.Xaf.Controllers;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

// Inspired by ChangePasswordController
// https://supportcenter.devexpress.com/ticket/details/t1209069/how-to-change-a-user-password-when-anonymous-authentication-is-enabled
public class ElrivioChangePasswordController : ChangePasswordController, IElrivioController

{
    /// <summary>
    /// ShowActionsInPermissionLookup is not declared, so a read through the interface returns its
    /// default of true.
    /// </summary>
    public bool OnlyForSysAdmin => true;
    public bool IsExcludedFromApplication => true;
    public static bool TryGetCanEditPasswordPropertyCore(object targetObject, CollectionSourceBase collectionSource,
        IObjectSpace os, out bool result)
    {
        return BaseManagePasswordController.TryGetCanEditPasswordProperty(targetObject, collectionSource, os,
            out result);
    }
}
