// Stands in for DevExpress.XtraBars.Docking2010.Views.Tabbed.Document, written from this project's callers: a tab of
// the tabbed view, whose form 027's docking handler keeps per open view and whose header it marks while the view has
// unsaved changes.
namespace DevExpress.XtraBars.Docking2010.Views.Tabbed
{
    public class Document : DevExpress.XtraBars.Docking2010.Views.BaseDocument
    {
        public DocumentAppearance Appearance { get; } = new DocumentAppearance();
    }

    /// <summary>How a document's tab header looks, normally and under the mouse.</summary>
    public class DocumentAppearance
    {
        public DevExpress.Utils.AppearanceObject Header { get; } = new DevExpress.Utils.AppearanceObject();
        public DevExpress.Utils.AppearanceObject HeaderHotTracked { get; } = new DevExpress.Utils.AppearanceObject();
    }
}
