/*
 * Defines two plain property bags with no behavior, used to carry related application-model layout
 * nodes together. LayoutInfoItem can also hold the XtraLayout control item rendered for a model
 * view item. Nothing here fills, links or checks these properties.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.XtraLayout;

namespace VELTETOR.Enterprise.Xaf.Win.Code.ApplicationDesign
{
    public class LayoutHowToItem
    {
        public IModelLayoutGroup ModelGroup { get; set; }
        public IModelLayoutViewItem ModelItem { get; set; }
        public IModelStaticText ModelText { get; set; }
    }

    public class LayoutInfoItem
    {
        public IModelLayoutViewItem Model { get; set; }
        public BaseLayoutItem LayoutControlItem { get; set; }
        public IModelPropertyEditor PropertyEditorModel { get; set; }
        public IModelStaticText InfoGroupStaticText { get; set; }
        public IModelLayoutGroup InfoGroup { get; set; }
        public IModelStaticImage InfoGroupStaticImage { get; set; }
        public IModelSeparator InfoSeparator { get; set; }
    }
}
