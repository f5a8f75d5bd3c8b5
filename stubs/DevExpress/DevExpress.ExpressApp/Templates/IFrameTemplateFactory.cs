// Stands in for DevExpress.ExpressApp.IFrameTemplateFactory, written from this project's callers: what makes the
// template of a window for its context (027's template factory extends it).
using DevExpress.ExpressApp.Templates;

namespace DevExpress.ExpressApp
{
    public interface IFrameTemplateFactory
    {
        IFrameTemplate CreateTemplate(TemplateContext context);
    }
}
