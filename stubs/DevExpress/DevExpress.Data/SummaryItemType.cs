// Stands in for DevExpress.Data.SummaryItemType, written from this project's callers: the kind of a column summary,
// which 027's stored views write by name and read back.
namespace DevExpress.Data
{
    public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }
}
