namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// A soft-deletable object that users may also delete physically: the standard delete stays
    /// available beside the soft delete.
    /// </summary>
    public interface IRemovableBaseSafeDeleting : IBaseSafeDeleting
    {
    }
}
