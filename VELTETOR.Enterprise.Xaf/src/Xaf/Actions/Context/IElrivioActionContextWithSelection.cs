using System.Collections;
using VELTETOR.Utils.Metadata;

namespace VELTETOR.Enterprise.Xaf.Actions.Context;

/// <summary>
/// Action context that carries both view shapes. CurrentObject serves detail views and
/// SelectedObjects serves list views.
/// </summary>
public interface IElrivioActionContextWithSelection : IElrivioActionContext, ICustomMetadataProvider
{
    /// <summary>
    ///     Current object used in detail view
    /// </summary>
    public object CurrentObject { get; }

    /// <summary>
    ///     Collection of selected object in the list view
    /// </summary>
    public IList SelectedObjects { get; }
}
