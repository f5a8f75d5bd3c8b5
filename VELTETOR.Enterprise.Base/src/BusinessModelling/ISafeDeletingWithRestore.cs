/*
 * Safe deletion plus a method that restores a safely deleted object.
 */
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public interface ISafeDeletingWithRestore : ISafeDeleting
    {
        void RestoreSafelyDeletedObject();
    }
}
