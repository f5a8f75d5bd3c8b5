using System;
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise
{
    /// <summary>
    /// Extension methods for DevExpress XPO objects implementing ICodeIdentifiedObject interface.
    /// </summary>
    public static class CodeIdentifiedObjectExtension
    {
        /// <summary>
        /// Name of the Code property for the implementing types
        /// </summary>
        public const string CODE_PROPERTY_NAME = nameof(ICodeIdentifiedObject.Code);

        /// <summary>
        /// Obsolete; no uniqueness check is performed any more.
        /// </summary>
        /// <param name="codeTable">A codeTable object to check</param>
        [Obsolete("Use unique validation rule! Or implement ICodeIdentifiedObject in EAP!", error: true)]
        public static void CheckCodeUniqueness(this ICodeIdentifiedObject codeTable)
        {
            // Marked obsolete as an error, so no call to this method compiles.
            codeTable.CheckCodeUniqueness(allowNull: false);
        }

        /// <summary>
        /// Obsolete; no uniqueness check is performed any more.
        /// </summary>
        /// <param name="codeTable">A codeTable object to check.</param>
        /// <param name="allowNull">If true then null values are also allowed.</param>
        [Obsolete("Use unique validation rule! Or implement ICodeIdentifiedObject in EAP!", error: true)]
        public static void CheckCodeUniqueness(this ICodeIdentifiedObject codeTable, bool allowNull)
        {
        }
    }
}
