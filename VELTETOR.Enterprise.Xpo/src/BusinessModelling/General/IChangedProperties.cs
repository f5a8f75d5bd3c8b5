/*
 * Lets an object expose its ModificationStore through the read-only Changes property.
 */
namespace VELTETOR.Enterprise.BusinessModelling.General
{
    public interface IChangedProperties
    {
        ModificationStore Changes { get; }
    }
}
