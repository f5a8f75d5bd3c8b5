/*
 * Extends the standard Windows Forms float property editor. Text edits ignore the mouse wheel.
 * Spin edits get a value range from the model plus the project's editor buttons. Both the control
 * and the repository item select their text on enter. Setup converts the object space and
 * application to the project-specific types and passes them to the refresh helper. Both helpers
 * are disposed together with the editor.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.XtraEditors.Repository;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xpo;
using System;

namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
    [PropertyEditor(typeof(float), true)]
    public class FloatPropertyEditor : DevExpress.ExpressApp.Win.Editors.FloatPropertyEditor, IComplexViewItem
    {
        protected ElrivioEditorButtonHelper EditorButtonHelper { get; } = new ElrivioEditorButtonHelper();
        protected EditorRefreshHelper EditorRefreshHelper { get; } = new EditorRefreshHelper();

        private IElrivioObjectSpace _objectSpace;
        private BaseWinApplication _application;

        public FloatPropertyEditor(System.Type objectType, IModelMemberViewItem info)
            : base(objectType, info)
        {
        }

        /// <summary>
        /// The mouse wheel is disabled whenever the read-only state is applied, in either
        /// direction, so scrolling over the field cannot change its value.
        /// </summary>
        protected override void SetRepositoryItemReadOnly(RepositoryItem item, bool readOnly)
        {
            base.SetRepositoryItemReadOnly(item, readOnly);

            if (item is RepositoryItemTextEdit textEdit)
            {
                textEdit.AllowMouseWheel = false;
            }
        }

        protected override void SetupRepositoryItem(RepositoryItem item)
        {
            base.SetupRepositoryItem(item);

            if (item is RepositoryItemSpinEdit editor)
            {
                // Updates the range from the view item's model before the buttons are set up.
                editor.UpdateValueRange(Model);
                EditorButtonHelper.SetupRepositoryButtonEdit(editor);
            }
        }

        protected override void Dispose(bool disposing)
        {
            EditorButtonHelper.ExecuteDispose();
            EditorRefreshHelper.ExecuteDispose();
            base.Dispose(disposing);
        }

        protected override void OnControlCreated()
        {
            base.OnControlCreated();
            // Covers the detail-view control; CreateRepositoryItem does the same for in-place
            // items.
            Control.RegisterSelectTextOnEnter();
            EditorRefreshHelper.OnControlCreated(Control, Model);
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            var item = base.CreateRepositoryItem();

            if (item is RepositoryItemTextEdit textEdit)
            {
                textEdit.RegisterSelectTextOnEnter();
            }

            return item;
        }

        /// <summary>
        /// Must be called before the refresh helper can react to object-space changes.
        /// </summary>
        public void Setup(IObjectSpace objectSpace, XafApplication application)
        {
            _objectSpace = objectSpace.ToElrivioObjectSpace();
            _application = application.ToElrivioXafWinApplication();

            EditorRefreshHelper.Setup(_objectSpace, _application);
        }
    }
}
