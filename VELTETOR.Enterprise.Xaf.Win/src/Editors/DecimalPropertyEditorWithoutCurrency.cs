/*
 * Default editor for decimal members that clears the base editor's edit mask and otherwise follows
 * the same pattern as the other numeric editors. SetupRepositoryItem applies a value range and
 * button setup, and select-text-on-enter is registered on both the item and the control. A refresh
 * helper is fed first by Setup with the converted object space and application, then by
 * OnControlCreated with the control and model. Both helpers are disposed before the base.
 */
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraEditors.Repository;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xpo;
using System;

namespace VELTETOR.Enterprise.Xaf.Win.Editors {
    [PropertyEditor(typeof(decimal), true)]
    public class DecimalPropertyEditorWithoutCurrency : DecimalPropertyEditor, IComplexViewItem {
        private IElrivioObjectSpace _objectSpace;
        private BaseWinApplication _application;

        protected ElrivioEditorButtonHelper EditorButtonHelper { get; } = new ElrivioEditorButtonHelper();
        protected EditorRefreshHelper EditorRefreshHelper { get; } = new EditorRefreshHelper();

        public DecimalPropertyEditorWithoutCurrency(Type objectType, IModelMemberViewItem model) : base(objectType, model) {
        }
        protected override void SetupRepositoryItem(RepositoryItem item) {
            base.SetupRepositoryItem(item);
            var repositoryDecimalEdit = (DevExpress.ExpressApp.Win.Editors.RepositoryItemDecimalEdit)item;
            // Runs after base.SetupRepositoryItem, so it overwrites whatever mask the base setup
            // applied.
            repositoryDecimalEdit.Mask.EditMask = String.Empty;
            repositoryDecimalEdit.AllowMouseWheel = false;

            // The value range is updated from the member's model after the mask is cleared, and
            // the button helper gets a null filter.
            repositoryDecimalEdit.UpdateValueRange(Model);
            EditorButtonHelper.SetupRepositoryButtonEdit(repositoryDecimalEdit, null);
        }
        protected override void Dispose(bool disposing) {
            EditorButtonHelper.ExecuteDispose();
            EditorRefreshHelper.ExecuteDispose();
            base.Dispose(disposing);
        }
        protected override void OnControlCreated() {
            base.OnControlCreated();
            EditorExtensions.RegisterSelectTextOnEnter((DevExpress.XtraEditors.TextEdit)Control);
            EditorRefreshHelper.OnControlCreated(Control, Model);
        }
        protected override RepositoryItem CreateRepositoryItem() {
            RepositoryItem repositoryItem = base.CreateRepositoryItem();
            if (repositoryItem is DevExpress.XtraEditors.Repository.RepositoryItemTextEdit textEditRepositoryItem) {
                EditorExtensions.RegisterSelectTextOnEnter(textEditRepositoryItem);
            }
            return repositoryItem;
        }
        public void Setup(DevExpress.ExpressApp.IObjectSpace objectSpace, DevExpress.ExpressApp.XafApplication application) {
            _objectSpace = objectSpace.ToElrivioObjectSpace();
            _application = application.ToElrivioXafWinApplication();
            EditorRefreshHelper.Setup(_objectSpace, _application);
        }
    }
}
