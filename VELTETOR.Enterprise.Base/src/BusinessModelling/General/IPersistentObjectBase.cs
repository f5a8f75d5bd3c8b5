namespace VELTETOR.Enterprise.BusinessModelling.General
{
    /// <summary>
    /// Both states are scoped to the current UnitOfWork.
    /// </summary>
    public interface IPersistentObjectBase
    {
        // Determines whether this db object was created in the current UnitOfWork
        bool IsNewObject { get; }

        // Determines whether this db object is deleted in the current UnitOfWork
        bool IsDeleted { get; }
    }
}
