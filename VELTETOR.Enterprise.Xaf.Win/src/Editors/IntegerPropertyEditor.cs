/*
 * Extends the framework's integer editor and registers it as the default editor for int members.
 * Spin-edit repository items get their value range from the view item model and have their buttons
 * set up by EditorButtonHelper. Mouse-wheel changes are turned off on every text-edit repository
 * item. The refresh helper gets the object space and application in Setup and the control and
 * model in OnControlCreated. Dispose releases both helpers before the base editor.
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
    /// With isDefaultEditor true, XAF uses this editor for int properties unless the model names
    /// another editor.
    /// </summary>
    [PropertyEditor(typeof(int), isDefaultEditor: true)]
    public class IntegerPropertyEditor : DevExpress.ExpressApp.Win.Editors.IntegerPropertyEditor, IComplexViewItem
    {
        #region properties

        /// <summary>
        /// Both helpers are created with the editor instance, so they exist for every override
        /// below, including Dispose.
        /// </summary>
        protected ElrivioEditorButtonHelper EditorButtonHelper { get; } = new ElrivioEditorButtonHelper();
        protected EditorRefreshHelper EditorRefreshHelper { get; } = new EditorRefreshHelper();

        #endregion

        #region fields

        /// <summary>
        /// These stay null until Setup runs and are used only to initialise EditorRefreshHelper.
        /// </summary>
        private IElrivioObjectSpace? _objectSpace;
        private BaseWinApplication? _application;

        #endregion

        /// <summary>
        /// See base class.
        /// </summary>
        public IntegerPropertyEditor(Type objectType,
            IModelMemberViewItem info) : base(objectType, info)
        {
        }

        #region methods

        /// <inheritdoc/>
        protected override void SetRepositoryItemReadOnly(RepositoryItem item, bool readOnly)
        {
            // The base call runs first so its read-only settings are kept. The wheel is then
            // disabled whatever readOnly is, so scrolling over a focused field never changes the
            // number.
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
            // Only spin edits get a range and buttons; any other repository item keeps just the
            // base setup.
            if (item is RepositoryItemSpinEdit repositoryItemSpinEdit)
            {
                repositoryItemSpinEdit.UpdateValueRange(Model);
                EditorButtonHelper.SetupRepositoryButtonEdit(repositoryItemSpinEdit);
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Helpers are released whether disposing is true or false, and before the base editor
            // is torn down.
            EditorButtonHelper.ExecuteDispose();
            EditorRefreshHelper.ExecuteDispose();
            base.Dispose(disposing);
        }

        #region Events

        /// <inheritdoc/>
        protected override void OnControlCreated()
        {
            base.OnControlCreated();
            // This covers the detail-view control; CreateRepositoryItem registers the same
            // behaviour on repository items used for in-place editing.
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
