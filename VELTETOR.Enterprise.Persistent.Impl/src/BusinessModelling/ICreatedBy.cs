/*
 * A persistent object that records which user created it; the user can be set after construction.
 */
namespace VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

public interface ICreatedBy : IXpoPersistentObject
{
    PermissionPolicyUser CreatedBy { get; set; }

}
