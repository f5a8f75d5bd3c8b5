/*
 * Copies the detail-view options (layout freezing, object caption format and layout locking)
 * between an XAF detail view model and this editable non-persistent object. Load fills the object
 * from a model node, and ApplyTo writes the values back onto a live view's model. Each method
 * calls the base first, so the shared view options are handled before the detail-only ones. Both
 * cast the model to IModelDetailView, so passing a list view model throws InvalidCastException.
 */
#nullable enable
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.UI;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents {
    [DomainComponent, TypeId("eb815b5d-1194-4b91-bff9-0845808c563d")]
    [RemoveXafView(RemoveViewType.DetailView)]
    public class DetailViewSetting : ViewSetting {
        public bool FreezeLayout { get; set; }

        public bool LockLayout { get; set; }

        public string? ObjectCaptionFormat { get; set; }

        public DetailViewSetting(Session session)
            : base(session) {
            // The base constructor has already run Init by this point, so this assignment happens
            // after the shared defaults are set.
            FreezeLayout = false;
        }

        /// <summary>
        /// Expects a detail view node, because the cast below fails for any other node kind.
        /// </summary>
        public override void Load(IModelView modelView, XafApplication application) {
            base.Load(modelView, application);
            IModelDetailView detailView = (IModelDetailView)modelView;
            FreezeLayout = detailView.FreezeLayout;
            ObjectCaptionFormat = detailView.ObjectCaptionFormat;
            // LockLayout is read only when the node also implements IModelLayoutLocking. Otherwise
            // it keeps its current value, which is false on a fresh object.
            if (detailView is IModelLayoutLocking layoutLocking)
                LockLayout = layoutLocking.LockLayout;
        }

        public override void ApplyTo(View view) {
            base.ApplyTo(view);
            IModelDetailView modelView = (IModelDetailView)view.Model;
            modelView.FreezeLayout = FreezeLayout;
            modelView.ObjectCaptionFormat = ObjectCaptionFormat;
            // Mirrors Load: when the node lacks IModelLayoutLocking, the LockLayout value is
            // silently not written.
            if (modelView is IModelLayoutLocking layoutLocking)
                layoutLocking.LockLayout = LockLayout;
        }
    }
}
