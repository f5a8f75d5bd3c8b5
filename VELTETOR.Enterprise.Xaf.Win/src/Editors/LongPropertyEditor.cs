/*
 * Wraps the framework's long editor and is registered as the default editor for long members.
 * Spin-edit repository items are limited to the range taken from the view item model and receive
 * buttons from EditorButtonHelper. Every text-edit repository item has mouse-wheel input disabled.
 * EditorRefreshHelper is given the object space and application in Setup and the control and model
 * in OnControlCreated. On disposal both helpers are released before the base class.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
    using DevExpress.ExpressApp;
    using DevExpress.ExpressApp.Editors;
    using DevExpress.ExpressApp.Model;
    using DevExpress.ExpressApp.Win.Editors;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Repository;
    using VELTETOR.Enterprise.Xaf.Win.Code;
    using VELTETOR.Enterprise.Xpo;
    using System;

    /// <summary>
    /// Being the default editor, this class handles every long property whose model does not choose
    /// another editor.
    /// </summary>
    [PropertyEditor(typeof(long), isDefaultEditor: true)]
    public class LongPropertyEditor : DevExpress.ExpressApp.Win.Editors.LongPropertyEditor, IComplexViewItem
    {
        #region properties

        /// <summary>
        /// The helpers are initialised together with the editor instance, so every override can use
        /// them, Dispose included.
        /// </summary>
        protected ElrivioEditorButtonHelper EditorButtonHelper { get; } = new ElrivioEditorButtonHelper();
        protected EditorRefreshHelper EditorRefreshHelper { get; } = new EditorRefreshHelper();

        #endregion

        #region fields

        /// <summary>
        /// These are null before Setup and are only handed on to EditorRefreshHelper.
        /// </summary>
        private IElrivioObjectSpace? _objectSpace;
        private BaseWinApplication? _application;

        #endregion

        /// <summary>
        /// See base class.
        /// </summary>
        public LongPropertyEditor(Type objectType,
            IModelMemberViewItem info) : base(objectType, info)
        {
        }

        #region methods

        /// <inheritdoc/>
        protected override void SetRepositoryItemReadOnly(RepositoryItem item, bool readOnly)
        {
            // Base read-only handling is applied first, then the wheel is switched off for both
            // states so scrolling cannot alter a focused value.
            base.SetRepositoryItemReadOnly(item, readOnly);

            if (item is RepositoryItemTextEdit repositoryItemTextEdit)
            {
                repositoryItemTextEdit.AllowMouseWheel = false;
            }
        }

        /// <inheritdoc/>
        protected override void SetupRepositoryItem(RepositoryItem item)
        {
            base.SetupRepositoryItem(item);
            // Range and buttons are applied only to spin edits; other repository items are left as
            // the base configured them.
            if (item is RepositoryItemSpinEdit repositoryItemSpinEdit)
            {
                repositoryItemSpinEdit.UpdateValueRange(Model);
                EditorButtonHelper.SetupRepositoryButtonEdit(repositoryItemSpinEdit);
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // The helpers are disposed regardless of the disposing flag and ahead of base.Dispose.
            EditorButtonHelper.ExecuteDispose();
            EditorRefreshHelper.ExecuteDispose();
            base.Dispose(disposing);
        }

        #region Events

        /// <inheritdoc/>
        protected override void OnControlCreated()
        {
            base.OnControlCreated();
            // The detail-view control is registered here, while CreateRepositoryItem registers the
            // repository items used for in-place editing.
            Control.RegisterSelectTextOnEnter();
            EditorRefreshHelper.OnControlCreated(Control, Model);
        }

        /// <inheritdoc/>
        protected override RepositoryItem CreateRepositoryItem()
        {
            RepositoryItem result = base.CreateRepositoryItem();
            if (result is RepositoryItemTextEdit repositoryItemTextEdit)
            {
                repositoryItemTextEdit.RegisterSelectTextOnEnter();
            }
            return result;
        }

        #endregion

        #region IComplexViewItem methods

        /// <inheritdoc/>
        public void Setup(IObjectSpace objectSpace, XafApplication application)
        {
            _objectSpace = objectSpace.ToElrivioObjectSpace();
            _application = application.ToElrivioXafWinApplication();
            EditorRefreshHelper.Setup(_objectSpace, _application);
        }

        #endregion

        #endregion
    }
}
