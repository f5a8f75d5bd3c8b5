/*
 * Shows DocumentLink objects (default list editor for that type) through a DmsListViewControl that
 * takes over the columns editor's grid. CreateControlsCore creates the control and tells it which
 * property paths to read, most of them through the linked Document. It then lets the base build
 * the grid and hands that grid to the control. The control's focus, selection and double-click
 * events are forwarded to XAF's list-editor notifications, and selection and focus are read from
 * the control first, falling back to the base editor.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DMS;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.Code.DMS;
using VELTETOR.Enterprise.Xaf.Editors;
using VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Controls;
using VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Collections;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xaf.Win.Editors {
    [ListEditor(typeof(DocumentLink), true)]
    public class DocumentLinkListEditor : WinColumnsListEditor, IDmsListEditor {

        public DmsListViewControl DmsControl { get; set; }
        CollectionSourceBase IDmsListEditor.CollectionSource => CollectionSource;
        DevExpress.ExpressApp.DC.ITypeInfo IDmsListEditor.ObjectTypeInfo => base.ObjectTypeInfo;
        public List<DmsDataSource> DmsDataSources { get; set; }
        public List<DmsGrouping> DmsGrouping { get; set; }
        public DocumentLinkListEditor(IModelListView model): base(model) {
        }
        protected override object CreateControlsCore() {
            // The control is created before base.CreateControlsCore because CreateGridViewCore
            // reads DmsControl without a null check when the base asks for a view.
            DmsControl = new DmsListViewControl(this);
            DmsControl.DateInsertPropertyName = nameof(DocumentLink.DateInsert);
            // nameof yields only the last member name, so the type path becomes "Document" + "." +
            // "DocumentType" = Document.DocumentType. Creation date comes from the link's own
            // DateInsert, and Annotation is the only other field read from the link itself.
            DmsControl.DocumentTypePropertyName = nameof(DocumentLink.Document) + "." + nameof(DocumentLink.Document.DocumentType);
            DmsControl.FileExtensionTypePropertyName = nameof(DocumentLink.Document) + "." + nameof(DocumentLink.Document.FileExtension);
            DmsControl.FileTypePropertyName = nameof(DocumentLink.Document) + "." + nameof(DocumentLink.Document.FileType);
            DmsControl.NamePropertyName = nameof(DocumentLink.Document) + "." + nameof(DocumentLink.Document.Name);
            DmsControl.OriginalNamePropertyName = nameof(DocumentLink.Document) + "." + nameof(DocumentLink.Document.OriginalName);
            DmsControl.SizePropertyName = nameof(DocumentLink.Document) + "." + nameof(DocumentLink.Document.Size);
            DmsControl.TagPropertyName = nameof(DocumentLink.Document) + "." + nameof(DocumentLink.Document.TagCollection);
            DmsControl.IdPropertyName = nameof(DocumentLink.Document) + "." + nameof(DocumentLink.Document.Id);
            DmsControl.GuidPropertyName = nameof(DocumentLink.Document) + "." + nameof(DocumentLink.Document.Guid);
            DmsControl.AnnotationPropertyName = nameof(DocumentLink.Annotation);

            GridControl grid = base.CreateControlsCore() as GridControl;
            DmsControl.InitGridControl(grid);
            // Sorting is applied after the grid has been attached to the control.
            DmsControl.ApplySorting();

            DmsControl.DmsDoubleClick += DmsControl_DmsDoubleClick;
            DmsControl.DmsSelectionChanged += DmsControl_DmsSelectionChanged;
            DmsControl.DmsFocusedObjectChanged += DmsControl_DmsFocusedObjectChanged;

            // The DMS control, not the grid, becomes the editor's control.
            return DmsControl;
        }

        private void DmsControl_DmsFocusedObjectChanged(object? sender, EventArgs e) {
            base.OnFocusedObjectChanged();
        }

        private void DmsControl_DmsSelectionChanged(object? sender, EventArgs e) {
            OnSelectionChanged();
        }

        private void DmsControl_DmsDoubleClick(object? sender, DmsRowDoubleClickArgs e) {
            // Double-click goes through the override below, so the wait form wraps opening the
            // item.
            OnProcessSelectedItem();
        }
        public override IList GetSelectedObjects() {
            // Falls back to the base selection when the control is not yet created or returns
            // null.
            return DmsControl?.GetWinExplorerViewSelectedObjects() ?? base.GetSelectedObjects();
        }
        public override object FocusedObject {
            get {
                return DmsControl?.GetFocusedObject() ?? base.FocusedObject;
            }
            set {
                // Setting only reaches the base editor, while the getter still prefers the
                // control's focused object.
                base.FocusedObject = value;
            }
        }
        XafApplication IDmsListEditor.Application => base.Application;
        protected override ColumnView? CreateGridViewCore() {
            // The default ViewType picks the grid view; any other value picks the explorer-style
            // view.
            if (DmsControl.ViewType == default) {
                return DmsControl.FindOrCreateGridView(Grid);
            }
            return DmsControl.FindOrCreateWinExplorerView(Grid);
        }

        protected override void OnProcessSelectedItem() {
            try {
                this.Application.ShowWaitForm();
                base.OnProcessSelectedItem();
            } finally {
                this.Application.HideWaitForm();
            }
        }
        IModelListView IDmsListEditor.Model => base.Model;
    }

}
