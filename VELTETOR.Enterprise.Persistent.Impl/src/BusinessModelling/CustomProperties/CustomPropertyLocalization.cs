/*
 * Supplies localized captions for custom properties and builds a group caption from a property's
 * schema and category names. A separate result class carries the custom properties that were
 * skipped during a schema load.
 */
using VELTETOR.Enterprise.Persistent.Impl.Localization;

namespace VELTETOR.Enterprise.BusinessModelling.CustomProperties
{
    /// <summary>
    /// Localization provider for CustomProperty related things
    /// </summary>
    public static class CustomPropertiesLocalization
    {
        public static string NO_SCHEMA => LocalizationResource.Uncategorized;

        public static string WITHOUT_CATEGORY => LocalizationResource.WithoutCategory;

        /// <summary>
        /// Returns "schema - category", for example "Finance - Costs"; a null schema interpolates
        /// as empty, giving " - Costs".
        /// </summary>
        public static string GetGroupCaption(BusinessModelling.CustomProperty customProperty)
        {
            // A category name that is null, empty or whitespace-only falls through to the
            // localized without-category caption.
            if (!string.IsNullOrWhiteSpace(customProperty.CustomPropertyCategory?.Name))
            {
                return $"{customProperty.CustomPropertySchema?.Name} - {customProperty.CustomPropertyCategory?.Name}";
            }

            return $"{customProperty.CustomPropertySchema?.Name} - {CustomPropertiesLocalization.WITHOUT_CATEGORY}";
        }
    }

    public class LoadCustomPropertySchemaResult
    {
        /// <summary>
        /// The list is created with the instance and has no setter, so callers add to it rather
        /// than replace it.
        /// </summary>
        public List<CustomProperty> SkippedProperties { get; } = new List<CustomProperty>();
    }
}
