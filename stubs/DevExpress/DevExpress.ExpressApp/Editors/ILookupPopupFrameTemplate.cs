// Stands in for DevExpress.ExpressApp.Editors.ILookupPopupFrameTemplate, written from this project's callers: the
// template of a lookup's popup frame, which the controllers test a frame's template for.
namespace DevExpress.ExpressApp.Editors
{
    /// <summary>The template of a lookup's popup frame.</summary>
    public interface ILookupPopupFrameTemplate : DevExpress.ExpressApp.Templates.IFrameTemplate
    {
    }
}
