using DevExpress.Xpo;
using VELTETOR.Utils;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise
{
    /// <summary>
    /// Extension methods for DevExpress XPO objects implementing IIdOriginalSupported interface.
    /// </summary>
    public static class IdOriginalSupportedExtension
    {
        /// <summary>
        /// Kept for compatibility; no uniqueness check is performed any more.
        /// </summary>
        /// <param name="idOriginalSupportedObject">An idOriginalSupportedObject object to check.</param>
        public static void CheckIdOriginalUniqueness(this IIdOriginalSupported idOriginalSupportedObject)
        {
            // Kept only so existing callers still build; neither overload checks anything.
            idOriginalSupportedObject.CheckIdOriginalUniqueness(allowNull: false);
        }

        /// <summary>
        /// Kept for compatibility; no uniqueness check is performed any more.
        /// </summary>
        /// <param name="idOriginalSupportedObject">An idOriginalSupportedObject object to check.</param>
        /// <param name="allowNull">If true then null values are also allowed.</param>
        public static void CheckIdOriginalUniqueness(this IIdOriginalSupported idOriginalSupportedObject, bool allowNull)
        {
        }
    }
}
