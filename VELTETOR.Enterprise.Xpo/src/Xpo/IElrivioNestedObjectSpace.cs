/*
 * Nested object space combining the Elrivio and XAF nested contracts; ParentObjectSpace is
 * redeclared to return IElrivioObjectSpace.
 */
using DevExpress.ExpressApp;

namespace VELTETOR.Enterprise.Xpo
{
    /// <summary>
    /// Vnořený <see cref="IElrivioObjectSpace"/>.
    /// </summary>
    public interface IElrivioNestedObjectSpace : IElrivioObjectSpace, INestedObjectSpace
    {
        new IElrivioObjectSpace ParentObjectSpace { get; }
    }
}
