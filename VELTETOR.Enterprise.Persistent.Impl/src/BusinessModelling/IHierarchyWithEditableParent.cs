/*
 * A hierarchy node whose parent can be reassigned through an explicit method.
 */
namespace VELTETOR.Enterprise.BusinessModelling;

public interface IHierarchyWithEditableParent : IHierarchySupported
{
    void SetParent(IHierarchySupported parent);
}
