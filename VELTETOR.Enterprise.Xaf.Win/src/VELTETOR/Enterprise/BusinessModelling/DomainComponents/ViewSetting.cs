/*
 * Abstract base for editable snapshots of an XAF view model. Load copies the target type, allow
 * flags, caption, id and image from a model node. ApplyTo pushes the flags, caption and image back
 * onto a live view. The constructor calls the virtual Init, so derived defaults run before derived
 * constructor bodies. ApplyTo also subscribes a one-shot handler that swallows the view's next
 * model save, so the applied values are not written back to the application model by that save.
 */
#nullable enable
using System;
using System.ComponentModel;
using System.Drawing.Design;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents {
    [DomainComponent, TypeId("5aadc48c-82be-4b35-bd22-b92d7e105b20")]
    [RemoveXafView(RemoveViewType.DetailView)]
    public abstract class ViewSetting : BaseNonPersistentClass {
        public XafApplication? Application { get; protected set; }

        public Type? TargetType { get; private set; }

        /// <summary>
        /// Returns false when TargetType is null or when XPO has no persistent class info for it. A
        /// non-persistent domain component therefore reports false.
        /// </summary>
        public bool IsPersistent {
            get {
                bool isPersistent = false;
                if (TargetType != null) {
                    XPClassInfo classInfo = Session.GetClassInfo(TargetType);
                    if (classInfo != null && classInfo.IsPersistent)
                        isPersistent = true;
                }
                return isPersistent;
            }
        }

        public bool AllowDelete { get; set; }

        public bool AllowEdit { get; set; }

        public bool AllowNew { get; set; }

        [Localizable(true)]
        public string? Caption { get; set; }

        /// <summary>
        /// Shown read-only in the UI. New objects get a random GUID from Init, and Load replaces it
        /// with the model node's id.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        public string? ViewId { get; set; }

        [Editor("DevExpress.ExpressApp.Win.Core.ModelEditor.ImageGalleryModelEditorControl, DevExpress.ExpressApp.Win.v24.2, Version=24.2.6, Culture=neutral, PublicKeyToken=b88d1754d700e49a", typeof(UITypeEditor))]
        private string? ImageName { get; set; }

        public ViewSetting(Session session)
            : base(session) {
            Init();
        }

        /// <summary>
        /// The cast requires an object view node. Application is stored last, after every model
        /// value has been copied.
        /// </summary>
        public virtual void Load(IModelView modelView, XafApplication application) {
            IModelObjectView objectView = (IModelObjectView)modelView;
            TargetType = objectView.ModelClass.TypeInfo.Type;
            AllowDelete = modelView.AllowDelete;
            AllowEdit = modelView.AllowEdit;
            AllowNew = modelView.AllowNew;
            Caption = modelView.Caption;
            ViewId = modelView.Id;
            ImageName = modelView.ImageName;
            Application = application;
        }

        /// <summary>
        /// Runs from the constructor before any derived constructor body, so overrides must not
        /// depend on state that derived constructors set.
        /// </summary>
        protected virtual void Init() {
            AllowDelete = true;
            AllowEdit = true;
            AllowNew = true;
            ViewId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// ViewId and TargetType are never written back. Only the allow flags, caption and image
        /// change the view's model.
        /// </summary>
        public virtual void ApplyTo(View view) {
            IModelView modelView = view.Model;
            modelView.AllowDelete = AllowDelete;
            modelView.AllowEdit = AllowEdit;
            modelView.AllowNew = AllowNew;
            modelView.Caption = Caption;
            modelView.ImageName = ImageName;
            view.CustomModelSaving += view_CustomModelSaving;
        }

        /// <summary>
        /// Marks the event as handled so that default model saving is skipped, then detaches
        /// itself, which means only the first save after ApplyTo is suppressed.
        /// </summary>
        private void view_CustomModelSaving(object? sender, HandledEventArgs e) {
            e.Handled = true;
            ((View)sender!).CustomModelSaving -= view_CustomModelSaving;
        }
    }
}
