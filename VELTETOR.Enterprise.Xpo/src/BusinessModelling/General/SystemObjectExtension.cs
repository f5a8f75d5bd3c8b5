/*
 * Decides whether the current user may save changes made to a system object. The check passes for
 * objects that do not expose a change store, or that have no changes. It also passes when the
 * object is not a system object and did not just have IsSystemObject cleared, when no user is
 * found, or when the user is a System account. Otherwise, any current-session change fails the
 * check, except to DateUpdate, to ObjectLastUpdateAuthor, or to members flagged to skip this
 * validation. On failure it returns false, or throws a user validation exception when
 * throwException is set.
 */
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo.Localization;
using VELTETOR.Utils;
using VELTETOR.Utils.Exceptions;
using System.Linq;

namespace VELTETOR.Enterprise.BusinessModelling.General
{
    public static class SystemObjectExtension
    {
        public static bool CheckSystemObjectManipulation(this ISystemObject obj, ICurrentUserProvider currentUserProvider, bool throwException)
        {
            ElrivioArgumentException.ThrowIfNull(obj, nameof(obj));
            
            var result = true;
            var objChanged = obj as IChangedProperties;
            if (objChanged != null)
            {
                var store = objChanged.Changes;
                if (store != null && store.Count > 0)
                {
                    // The second clause catches the flag being switched off: IsSystemObject is now
                    // false but its recorded old value was true.
                    if (obj.IsSystemObject || (store.IsPropertyChanged(nameof(obj.IsSystemObject), out var pm) && (bool)pm.OldValue))
                    {
                        var user = currentUserProvider.GetCurrentUserFromSecurity();
                        if (user != null && user.AccountType != SecurityAccountType.System)
                        {
                            if (store.GetChangedProperties().Any(x => x.PropertyName != "DateUpdate" && x.PropertyName != "ObjectLastUpdateAuthor" && x.MemberInfo.IgnoreSystemObjectValidation == false))
                            {
                                result = false;

                                if (throwException)
                                {
                                    throw ModelValidationException.User(string.Format(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_General_SystemObjectExtension_CheckSystemObjectManipulation_IsNotAdministrator, obj, user));
                                }
                            }
                        }
                    }
                }                         
            }

            return result;
        }
    }
}
