/*
 * Edits DateTime members (registered as a non-default editor) with a Vista-style calendar that
 * also edits time. Buttons and refreshing are handed to two helper objects. Setup, called through
 * IComplexViewItem, converts the object space and application and forwards them to the refresh
 * helper; OnControlCreated later passes the created control and model to the same helper.
 * Select-text-on-enter is registered both on the repository item and on the control, so in-place
 * and detail editing behave alike. Dispose releases both helpers before the base disposes.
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
    [PropertyEditor(typeof(DateTime), false)]
    public class DateTimeWithoutActualButtonPropertyEditor : DatePropertyEditor, IComplexViewItem {
        private IElrivioObjectSpace _objectSpace;
        private BaseWinApplication _application;

        protected ElrivioEditorButtonHelper EditorButtonHelper { get; } = new ElrivioEditorButtonHelper();
        protected EditorRefreshHelper EditorRefreshHelper { get; } = new EditorRefreshHelper();

        public DateTimeWithoutActualButtonPropertyEditor(Type objectType, IModelMemberViewItem info) : base(objectType, info) {
        }
        protected override void SetupRepositoryItem(RepositoryItem item) {
            base.SetupRepositoryItem(item);
            RepositoryItemDateTimeEdit repositoryDateTimeEdit = ((RepositoryItemDateTimeEdit)(item));
            repositoryDateTimeEdit.VistaDisplayMode = DevExpress.Utils.DefaultBoolean.True;
            repositoryDateTimeEdit.VistaEditTime = DevExpress.Utils.DefaultBoolean.True;
            // Disabling the wheel keeps scrolling over a focused editor from changing the date.
            repositoryDateTimeEdit.AllowMouseWheel = false;
            repositoryDateTimeEdit.ShowToday = true;
            repositoryDateTimeEdit.CalendarView = DevExpress.XtraEditors.Repository.CalendarView.Vista;

            // The predicate given to the helper returns false only for buttons of kind Plus; the
            // decimal and double editors pass null instead.
            EditorButtonHelper.SetupRepositoryButtonEdit(repositoryDateTimeEdit, x => x.Kind != DevExpress.XtraEditors.Controls.ButtonPredefines.Plus);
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
