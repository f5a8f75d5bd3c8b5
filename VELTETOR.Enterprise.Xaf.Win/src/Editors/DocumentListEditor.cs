/*
 * Shows Document objects (default list editor for that type) in a DmsListViewControl, reading each
 * mapped field directly from Document, such as Name, Size and DateCreated. The rest matches the
 * link editor: the control is created and mapped before the base builds the grid, and it is
 * returned as the editor's control. Its focus, selection and double-click events are forwarded to
 * XAF's notifications. Selected and focused objects come from it, with the base editor as
 * fallback.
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
    [ListEditor(typeof(Document), true)]
    public class DocumentListEditor : WinColumnsListEditor, IDmsListEditor {

        /// <summary>
        /// Private setter: only CreateControlsCore assigns the control, and until then it is null.
        /// </summary>
        public DmsListViewControl DmsControl { get; private set; }
        CollectionSourceBase IDmsListEditor.CollectionSource => CollectionSource;
        DevExpress.ExpressApp.DC.ITypeInfo IDmsListEditor.ObjectTypeInfo => base.ObjectTypeInfo;
        public List<DmsDataSource> DmsDataSources { get; set; }
        public List<DmsGrouping> DmsGrouping { get; set; }
        public DocumentListEditor(IModelListView model) : base(model) {
        }
        protected override object CreateControlsCore() {
            // Must exist before base.CreateControlsCore, since CreateGridViewCore dereferences it
            // without a null check.
            DmsControl = new DmsListViewControl(this);
            DmsControl.DateCreatedPropertyName = nameof(Document.DateCreated);
            DmsControl.DocumentTypePropertyName = nameof(Document.DocumentType);
            DmsControl.FileExtensionTypePropertyName = nameof(Document.FileExtension);
            DmsControl.FileTypePropertyName = nameof(Document.FileType);
            DmsControl.NamePropertyName = nameof(Document.Name);
            DmsControl.OriginalNamePropertyName = nameof(Document.OriginalName);
            DmsControl.SizePropertyName = nameof(Document.Size);
            DmsControl.TagPropertyName = nameof(Document.TagCollection);
            DmsControl.IdPropertyName = nameof(Document.Id);
            // No annotation path is set here, unlike the DocumentLink editor.
            DmsControl.GuidPropertyName = nameof(Document.Guid);

            GridControl grid = base.CreateControlsCore() as GridControl;
            DmsControl.InitGridControl(grid);
            DmsControl.ApplySorting();

            DmsControl.DmsDoubleClick += DmsControl_DmsDoubleClick;
            DmsControl.DmsSelectionChanged += DmsControl_DmsSelectionChanged;
            DmsControl.DmsFocusedObjectChanged += DmsControl_DmsFocusedObjectChanged;

            return DmsControl;
        }

        private void DmsControl_DmsFocusedObjectChanged(object? sender, EventArgs e) {
            base.OnFocusedObjectChanged();
        }

        private void DmsControl_DmsSelectionChanged(object? sender, EventArgs e) {
            OnSelectionChanged();
        }

        private void DmsControl_DmsDoubleClick(object? sender, DmsRowDoubleClickArgs e) {
            OnProcessSelectedItem();
        }
        public override IList GetSelectedObjects() {
            // A null control or a null result falls back to the base selection.
            return DmsControl?.GetWinExplorerViewSelectedObjects() ?? base.GetSelectedObjects();
        }
        public override object FocusedObject {
            get {
                return DmsControl?.GetFocusedObject() ?? base.FocusedObject;
            }
            set {
                base.FocusedObject = value;
            }
        }
        protected override ColumnView? CreateGridViewCore() {
            // Default ViewType gives the grid view; other values give the explorer-style view.
            if (DmsControl.ViewType == default) {
                return DmsControl.FindOrCreateGridView(Grid);
            }
            return DmsControl.FindOrCreateWinExplorerView(Grid);
        }

        protected override void OnProcessSelectedItem() {
            try {
                // Opening the selected item, including by double-click, runs with a wait form that
                // the finally always hides.
                this.Application.ShowWaitForm();
                base.OnProcessSelectedItem();
            }
            finally {
                this.Application.HideWaitForm();
            }
        }

        XafApplication IDmsListEditor.Application => base.Application;

        IModelListView IDmsListEditor.Model => base.Model;
    }

}
