/*
 * Helpers that build locking reasons for an object and add them to a collection. The template
 * overloads format the text with string.Format and then take the same path as the plain-text ones,
 * which all end in the LockingReason constructor. Each method checks its own arguments for null
 * before doing anything else.
 */
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.ObjectLocking;

public static class LockingReasonExtension
{
    public static LockingReason CreateLockingReason(
        this IGuidIdentifiedObject sourceObject,
        string                     reasonTemplate,
        params  object[]           reasonTemplateArgs)
    {
        if (sourceObject == null)
        {
            throw new ArgumentNullException(nameof(sourceObject),
                "Argument 'sourceObject' of the 'LockingReasonExtension.CreateReason' method can not be NULL.");
        }

        // Example: template "Locked by {0}" with argument "Order 12" gives "Locked by Order 12". A
        // placeholder index beyond the arguments makes string.Format throw FormatException.
        var reason = string.Format(reasonTemplate, reasonTemplateArgs);

        return sourceObject.CreateLockingReason(reason);
    }

    public static LockingReason CreateLockingReason(
        this IGuidIdentifiedObject sourceObject,
        string                     reason)
    {
        if (sourceObject == null)
        {
            throw new ArgumentNullException(nameof(sourceObject),
                "Argument 'sourceObject' of the 'LockingReasonExtension.CreateReason' method can not be NULL.");
        }

        return new LockingReason(reason, sourceObject);
    }

    /// <summary>
    /// Copies every locking reason of sourceObject into the list, unless IsNullOrDeleted holds for
    /// it, in which case the list is left unchanged.
    /// </summary>
    public static void AddLockingReasons(this ICollection<LockingReason> lockingReasonList, IBaseObjectLocking sourceObject)
    {
        if (lockingReasonList == null)
        {
            throw new ArgumentNullException(nameof(lockingReasonList),
                "Argument 'lockingReasonList' of the 'LockingReasonExtension.AddLockingReason' method can not be NULL.");
        }

        if (sourceObject == null)
        {
            throw new ArgumentNullException(nameof(sourceObject),
                "Argument 'sourceObject' of the 'LockingReasonExtension.AddLockingReason' method can not be NULL.");
        }

        if (!sourceObject.IsNullOrDeleted())
        {
            lockingReasonList.AddRange(sourceObject.GetLockingReasons());
        }
    }

    public static void AddLockingReason(
        this ICollection<LockingReason> lockingReasonList,
        IGuidIdentifiedObject           sourceObject,
        string                          reason)
    {
        if (lockingReasonList == null)
        {
            throw new ArgumentNullException(nameof(lockingReasonList),
                "Argument 'lockingReasonList' of the 'LockingReasonExtension.AddReason' method can not be NULL.");
        }

        // A null source object is caught inside CreateLockingReason, after the list check.
        var newReason = CreateLockingReason(sourceObject, reason);
        lockingReasonList.Add(newReason);
    }

    public static void AddLockingReason(
        this ICollection<LockingReason> lockingReasonList,
        IGuidIdentifiedObject           sourceObject,
        string                          reasonTemplate,
        params  object[]                reasonTemplateArgs)
    {
        if (lockingReasonList == null)
        {
            throw new ArgumentNullException(nameof(lockingReasonList),
                "Argument 'lockingReasonList' of the 'LockingReasonExtension.AddReason' method can not be NULL.");
        }

        var newReason = CreateLockingReason(sourceObject, reasonTemplate, reasonTemplateArgs);
        lockingReasonList.Add(newReason);
    }
}
