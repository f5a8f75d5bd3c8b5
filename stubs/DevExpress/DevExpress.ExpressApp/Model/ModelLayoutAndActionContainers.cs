// Stands in for the XAF application model's layout elements (IModelLayoutElement, IModelStaticImage, IModelSeparator)
// and the action containers of DevExpress.ExpressApp.SystemModule (IModelActionContainer, IModelActionLink), written from this project's callers: 027's designers
// add and remove layout items and separators, and its sysadmin tools move action links between containers.
namespace DevExpress.ExpressApp.Model
{
    /// <summary>An element of a view's layout or of a list's columns, named by its id.</summary>
    public interface IModelLayoutElement : IModelNode
    {
        string Id { get; set; }
    }

    /// <summary>A view item that shows an image.</summary>
    public interface IModelStaticImage : IModelViewItem, IModelStaticImageOptions
    {
        string ImageName { get; set; }
    }

    /// <summary>A view item that draws a separating line.</summary>
    public interface IModelSeparator : IModelViewItem
    {
    }
}

namespace DevExpress.ExpressApp.SystemModule
{
    using DevExpress.ExpressApp.Model;

    /// <summary>An action placed in a container.</summary>
    public interface IModelActionLink : IModelNode
    {
        string ActionId { get; }

        IModelAction Action { get; set; }

        /// <summary>How the container shows the action ("Tabs" for the ribbon's tab items).</summary>
        string AppearanceItemType { get; set; }
    }

    /// <summary>A container (toolbar, menu, ribbon group) and the actions it shows.</summary>
    public interface IModelActionContainer : IModelNode, IModelList<IModelActionLink>
    {
        string Id { get; set; }
    }
}
