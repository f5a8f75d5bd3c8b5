/*
 * Byte-backed enum for the source of a custom column; each member is tied to an image by name.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents
{
    public enum CustomColumnSource : byte
    {
        [ImageName("BO_CustomPropertySchema")]
        CustomSchema = 0,
        [ImageName("Enum_CustomPropertyType_Expression")]
        Expression = 1
    }
}
