using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Json is 0 and therefore the default. Only Expression is evaluated on each access, while Json
    /// and CalculatedJson read back what was stored in json.
    /// </summary>
    public enum CustomPropertyType : byte
    {
        /// <summary>
        /// Determines, that the custom property contains direct input. Stores a field of that property in a json structure in the database.
        /// </summary>
        [ImageName("Enum_CustomPropertyType_Json")]
        Json = 0,
        /// <summary>
        /// Determines, that the custom property contains a calculated value, which is getting calculated by the given <see cref="CustomPropertySchema.Expression"/>. Only fields will be calculated at first. The result
        /// will be stored and restored together with the all fields of a  custom property in a json structure in the database.
        /// </summary>
        [ImageName("Enum_CustomPropertyType_CalculatedJson")]
        CalculatedJson = 1,
        /// <summary>
        /// Determines, that the custom property contains a calculated value, which is getting calculated by the given <see cref="CustomPropertySchema.Expression"/>.
        /// The result will be evaluated dynamically on each access to the custom property. This ensures that the result is always up to date.
        /// </summary>
        [ImageName("Enum_CustomPropertyType_Expression")]
        Expression = 2,
        /// <summary>
        /// Other names: a standard (or object) property holds direct input, a calculated one is
        /// calculated into the json, and a path property is evaluated on each access.
        /// </summary>
        Standard = Json,
        Object = Json,
        Calculated = CalculatedJson,
        Path = Expression,
    }
}
