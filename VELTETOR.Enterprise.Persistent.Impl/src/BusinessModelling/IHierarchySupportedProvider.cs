/*
 * A short-name provider that also gives access to the object's hierarchy node.
 */
namespace VELTETOR.Enterprise.BusinessModelling;

public interface IHierarchySupportedProvider : IShortNameProvider
{
    IHierarchySupported Hierarchy { get; }
}
