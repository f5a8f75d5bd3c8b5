/*
 * Exposes a read-only integer priority index for the implementing object.
 */
namespace VELTETOR.Enterprise.BusinessModelling.General
{
    public interface IPrioritizable
    {
        int PriorityIndex { get; }
    }
}
