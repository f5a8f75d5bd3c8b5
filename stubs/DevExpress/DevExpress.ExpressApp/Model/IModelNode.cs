// Stands in for DevExpress.ExpressApp.Model.IModelNode (a node of the XAF application model), written from this
// project's callers.
namespace DevExpress.ExpressApp.Model
{
    /// <summary>A node of the application model.</summary>
    public interface IModelNode
    {
    }
}
