/*
 * A persistent object that stores its creation time in a column named after the property.
 */
namespace VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

public interface IDateCreated : IXpoPersistentObject
{
    [Persistent(nameof(DateCreated))]
    DateTime DateCreated { get; set; }
}
