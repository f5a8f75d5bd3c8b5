/*
 * A persistent object that exposes an optional owner id and the owner's name.
 */
namespace VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

public interface IObjectOwner : IXpoPersistentObject
{
    int? ObjectOwnerId { get; }

    string ObjectOwnerName { get; }
}
