using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Exclusive is 0, so an unset field means Exclusive. Byte-backed, so existing numbers must
    /// stay.
    /// </summary>
    public enum CustomPropertySchemaScope : byte
    {
        /// <summary>
        /// Exclusive means, that the custom attribute will be stored directly in the user table. This ensures maximum performance consumption,
        /// but should be used only if the schema has changed rarely.
        /// </summary>
        [ImageName("Enum_CustomPropertySchemaScope_Exclusive")]
        Exclusive = 0,
        /// <summary>
        /// Shared means that the custom attribute will be stored within a global user table.
        /// </summary>
        [ImageName("Enum_CustomPropertySchemaScope_Shared")]
        Shared = 1,
        /// <summary>
        /// Other names of Exclusive: a schema linked to its one owner (a record or a single property).
        /// </summary>
        Linked = Exclusive,
        PropertyScope = Exclusive,
    }
}
