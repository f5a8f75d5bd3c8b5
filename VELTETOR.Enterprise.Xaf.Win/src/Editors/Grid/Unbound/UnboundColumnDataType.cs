/*
 * Value types an unbound grid column can hold, from Boolean through DateTime.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Unbound
{

    public enum UnboundColumnDataType
    {
        Boolean,
        Integer,
        Double,
        Decimal,
        String,
        DateTime,
    }
}
