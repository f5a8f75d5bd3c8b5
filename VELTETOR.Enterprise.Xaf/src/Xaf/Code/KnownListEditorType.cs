namespace VELTETOR.Enterprise.Xaf.Code
{
    /// <summary>
    /// Used as nullable by IViewTag and IElrivioEditorHandler, so callers must handle null.
    /// </summary>
    public enum KnownListEditorType
    {
        Grid = 0,
        Tree = 1,
        Scheduler = 2,
        Pivot = 3,
        Kanban = 4,
        Chart = 5,
        LookupList = 6,
        GridLike = 7,
        GridView = Grid,
        PivotGrid = Pivot
    }
}
