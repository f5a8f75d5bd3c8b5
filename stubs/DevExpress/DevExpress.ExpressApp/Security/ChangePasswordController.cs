// Stands in for DevExpress.ExpressApp.Security.BaseManagePasswordController and ChangePasswordController (the user's
// change of a password), written from this project's callers.
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;

namespace DevExpress.ExpressApp.Security
{
    /// <summary>The base of the controllers that change or reset passwords.</summary>
    public abstract class BaseManagePasswordController : ViewController
    {
        /// <summary>The member that keeps a user's password.</summary>
        public const string PasswordMemberName = "StoredPassword";

        /// <summary>
        /// Whether the security lets the password of the user object be written: false with no answer for an object that is
        /// no security user; for a nested list (collection source with a master object) the master's member must be
        /// writable too.
        /// </summary>
        public static bool TryGetCanEditPasswordProperty(object targetObject, CollectionSourceBase collectionSource, IObjectSpace os, out bool result)
        {
            result = false;
            if (!(targetObject is ISecurityUser))
            {
                return false;
            }

            result = SecuritySystem.IsGranted(new PermissionRequest(os, targetObject.GetType(), SecurityOperations.Write, targetObject, PasswordMemberName));
            if (result && collectionSource is PropertyCollectionSource property && property.MasterObject != null)
            {
                result = SecuritySystem.IsGranted(new PermissionRequest(os, property.MasterObjectType, SecurityOperations.Write, property.MasterObject, property.MemberInfo?.Name));
            }

            return true;
        }
    }

    /// <summary>Lets the logged-on user change the own password.</summary>
    public class ChangePasswordController : BaseManagePasswordController
    {
        public ChangePasswordController()
        {
            ChangePasswordAction = new PopupWindowShowAction(this, "ChangePasswordByUser", PredefinedCategory.Edit);
        }

        public PopupWindowShowAction ChangePasswordAction { get; }
    }
}
