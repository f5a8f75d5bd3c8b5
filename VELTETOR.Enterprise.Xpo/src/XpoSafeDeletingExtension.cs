using DevExpress.Xpo;
using VELTETOR.Utils;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise
{
    /// <summary>
    /// Extension methods for DevExpress XPO objects implementing ISafeDeleting interface.
    /// </summary>
    public static class XpoSafeDeletingExtension
    {
        /// <summary>
        /// Checks if safe deleting object IsNullOrDeleted, IsSafeDeleted
        /// </summary>
        /// <param name="safeDeleting">An safeDeleting object to check.</param>
        public static bool IsNullOrDeletedOrSafelyDeleted(this ISafeDeleting safeDeleting) => safeDeleting is null || safeDeleting.DateSafelyDeleted is not null || (safeDeleting is IXpoPersistentObject obj && obj.IsNullOrDeleted());
    }
}
