/*
 * Guard to call before deleting an object: it throws a user-level ModelValidationException when
 * the object is delete disabled and does nothing otherwise.
 */
using System;

using VELTETOR.Utils;
using VELTETOR.Utils.Exceptions;

namespace VELTETOR.Enterprise.BusinessModelling.ObjectLocking;

public static class IBaseObjectDeleteDisabledExtension
{
    public static void CheckObjectDeleteDisabled(this IBaseObjectDeleteDisabled objectDeleteDisabled)
    {
        if (objectDeleteDisabled == null)
        {
            throw new ArgumentNullException(nameof(objectDeleteDisabled), "Object delete disabled not specified !");
        }

        if (objectDeleteDisabled.IsDeleteDisabled)
        {
            var message = $"This object [{objectDeleteDisabled.GetType().Name}]{objectDeleteDisabled.Guid} cannot be deleted because it is delete disabled !";
            // Each reason appends a new line of the form " - [TypeName]Guid reason" to the
            // message.
            foreach (DeleteDisabledReason reason in objectDeleteDisabled.GetDeleteDisabledReasons())
            {
                message = $"{message}{Environment.NewLine} - [{reason.SourceObjectType.Name}]{reason.SourceObjectId} {reason.Reason}";
            }

            throw ModelValidationException.User(message);
        }
    }
}
