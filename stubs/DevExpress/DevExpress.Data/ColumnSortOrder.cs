// Stand-in for DevExpress DevExpress.Data (ColumnSortOrder), written from this project's callers only.
namespace DevExpress.Data
{
    /// <summary>Sort order of a grid or export column.</summary>
    public enum ColumnSortOrder
    {
        None = 0,
        Ascending = 1,
        Descending = 2,
    }
}
