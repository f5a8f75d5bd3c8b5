/*
 * Blocks saving or deleting a locked object and manages temporary unlocks within a session.
 * CheckObjectLocked throws a user-facing ModelValidationException that lists every locking reason,
 * but only when all of its conditions hold. IsLockedByChangedProperties decides whether the
 * pending changes touch a locked property. IsTemporarilyUnlocked and
 * SetObjectAsTemporarilyUnlocked share the Guid set from the session's GetUnlockedObjects, so a
 * marked object passes the check until its Guid is removed again.
 */
using VELTETOR.Utils;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.ObjectLocking;
using System.Linq;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise;

/// <summary>
/// Расширения для объекта <see cref="IBaseObjectLocking"/>
/// </summary>
public static class IBaseObjectLockingExtension
{
    /// <summary>
    /// Метод для проверки блокировки объекта
    /// </summary>
    /// <param name="objectLocking">Проверяемый объект</param>
    /// <param name="isDeleting">Исключение явяляется блокировкой удаления</param>
    public static void CheckObjectLocked(this IBaseObjectLocking objectLocking, bool isDeleting = false)
    {
        if (objectLocking == null)
        {
            string message = "Object locking for check is not specified!";
            throw new System.ArgumentNullException(nameof(objectLocking), message);
        }

        // The check is skipped if the session unlocks everything, the object is unlocked or
        // deleted, it is temporarily unlocked, or its own IsLocked is changing, so a pending
        // change to the lock flag can still be saved.
        if(!objectLocking.ElrivioSession.HasAllObjectsAsTemporaryUnlocked() && objectLocking.IsLocked && !objectLocking.IsDeleted &&
            !objectLocking.IsTemporarilyUnlocked() && !objectLocking.Changes.IsPropertyChanged(nameof(IBaseObjectLocking.IsLocked)) &&
            objectLocking.IsLockedByChangedProperties(isDeleting))
        {
            string message = $"This object [{objectLocking.GetType().Name}]{objectLocking.Guid} cannot be saved because it is locked !";
            foreach (LockingReason reason in objectLocking.GetLockingReasons())
            {
                // Each reason appends a line of the form " - [Type]id reason".
                message = $"{message}{System.Environment.NewLine} - [{reason.SourceObjectType.Name}]{reason.SourceObjectId} {reason.Reason}";
            }
            throw VELTETOR.Utils.Exceptions.ModelValidationException.User(message);
        }
    }

    private static bool IsLockedByChangedProperties(this IBaseObjectLocking obj, bool isDeleting)
    {
        // With no changes the result is isDeleting, so deleting an unchanged locked object is
        // blocked while saving it is not.
        bool isLocked = isDeleting;

        if (obj.Changes.Count > 0)
        {
            // The object counts as locked unless every changed property is an IsUnlockedProperty;
            // one unlocked change plus one ordinary change gives true.
            isLocked = !obj.Changes.GetChangedProperties().All(x => x.MemberInfo.IsUnlockedProperty);
        }

        return isLocked;
    }

    /// <summary>
    /// Проверка выключения блокировки объекта
    /// </summary>
    /// <param name="objectLocking">Объект блокировки</param>
    public static bool IsTemporarilyUnlocked(this IBaseObjectLocking objectLocking)
    {
        ElrivioArgumentException.ThrowIfNull(objectLocking, nameof(objectLocking));

        return objectLocking.ElrivioSession.GetUnlockedObjects().Contains(objectLocking.Guid);
    }

    /// <summary>
    /// Изменение состояния блокировки объекта
    /// </summary>
    /// <param name="objectLocking">Объект блокировки</param>
    /// <param name="isUnlocked">Выключен</param>
    public static void SetObjectAsTemporarilyUnlocked(this IBaseObjectLocking objectLocking, bool isUnlocked = true)
    {
        ElrivioArgumentException.ThrowIfNull(objectLocking, nameof(objectLocking));

        if (isUnlocked)
        {
            objectLocking.ElrivioSession.GetUnlockedObjects().Add(objectLocking.Guid);
        }
        else
        {
            objectLocking.ElrivioSession.GetUnlockedObjects().Remove(objectLocking.Guid);
        }
    }
}
