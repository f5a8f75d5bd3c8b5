using System;
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Determines the true data type that is stored to a custom property field.
    /// </summary>
    public enum CustomPropertyDataType : byte
    {
        /// <summary>
        /// The underlying data is stored in string representation.
        /// </summary>
        [ImageName("Enum_CustomPropertyDataType_String")]
        String = 0,
        /// <summary>
        /// Values are byte-backed and may be persisted, so existing numbers must stay. A new type
        /// takes the next free value.
        /// </summary>
        [ImageName("Enum_CustomPropertyDataType_Boolean")]
        Boolean = 1,
        [ImageName("Enum_CustomPropertyDataType_Integer")]
        Integer = 2,
        [ImageName("Enum_CustomPropertyDataType_Double")]
        Double = 3,
        [ImageName("Enum_CustomPropertyDataType_DateTime")]
        DateTime = 4,
        /// <summary>
        /// Other names of the values above.
        /// </summary>
        Text = String,
        NumberInteger = Integer,
        NumberDouble = Double,
        Amount = Double,
        Date = DateTime,
    }
}
