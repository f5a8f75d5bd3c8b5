using System;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Soft deletion of objects: the mark is the deletion date; the object itself stays stored.
    /// </summary>
    public static class SafeDeletingExtension
    {
        /// <summary>
        /// Marks the object deleted now (UTC), as the OData delete does.
        /// </summary>
        public static void DeleteSafely(this ISafeDeleting obj)
        {
            obj.DateSafelyDeleted = DateTime.UtcNow;
        }

        /// <summary>
        /// Clears the deletion mark, so the object is valid again.
        /// </summary>
        public static void RestoreSafelyDeletedObject(this ISafeDeleting obj)
        {
            obj.DateSafelyDeleted = null;
        }
    }
}
