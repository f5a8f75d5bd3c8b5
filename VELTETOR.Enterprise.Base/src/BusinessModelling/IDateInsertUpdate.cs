namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Carries both the insert and the last update time set by the persistence layer.
    /// </summary>
    public interface IDateInsertUpdate : IDateInsert, IDateUpdate
    {
    }
}
