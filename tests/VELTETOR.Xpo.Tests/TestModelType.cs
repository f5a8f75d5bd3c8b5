using DevExpress.Xpo.Metadata;

// Mono (net48) can crash when test classes load assemblies at the same time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace VELTETOR.Xpo.Tests;

/// <summary>
/// A model type as 028's BusinessModelType gives it: stored by its key.
/// </summary>
internal sealed class TestModelType(int key) : IModelType
{
    public int Key { get; } = key;

    public XPClassInfo ClassInfo => null;
}
