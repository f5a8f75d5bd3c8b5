/*
 * Default editor for double members that derives from the DevExpress editor of the same name,
 * hence the fully qualified base. Mouse-wheel changes are turned off each time the read-only state
 * is set. A spin-edit item also gets a value range from the model and button setup. As in the
 * other numeric editors, Setup stores the converted object space and application and hands them to
 * the refresh helper, and OnControlCreated passes the helper the control and model.
 */
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xpo;
using System;


#nullable enable
namespace VELTETOR.Enterprise.Xaf.Win.Editors {
    [PropertyEditor(typeof(double), true)]
    public class DoublePropertyEditor : DevExpress.ExpressApp.Win.Editors.DoublePropertyEditor, IComplexViewItem {
        /// <summary>
        /// null! silences nullable warnings; these fields stay null until Setup runs.
        /// </summary>
        private IElrivioObjectSpace _objectSpace = null!;
        private BaseWinApplication _application = null!;

        protected ElrivioEditorButtonHelper EditorButtonHelper { get; } = new ElrivioEditorButtonHelper();
        protected EditorRefreshHelper EditorRefreshHelper { get; } = new EditorRefreshHelper();
        public DoublePropertyEditor(Type objectType, IModelMemberViewItem info) : base(objectType, info) {
        }

        /// <summary>
        /// Runs on every read-only change, so the wheel stays disabled on any text-edit item
        /// whatever the state.
        /// </summary>
        protected override void SetRepositoryItemReadOnly(RepositoryItem item, bool readOnly) {
            base.SetRepositoryItemReadOnly(item, readOnly);
            if (item is DevExpress.XtraEditors.Repository.RepositoryItemTextEdit textEditRepositoryItem) {
                textEditRepositoryItem.AllowMouseWheel = false;
            }
        }

        protected override void SetupRepositoryItem(RepositoryItem item) {
            base.SetupRepositoryItem(item);

            // Items that are not spin edits skip the range update and button setup.
            if (item is DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositorySpin) {
                repositorySpin.UpdateValueRange(Model);
                EditorButtonHelper.SetupRepositoryButtonEdit(repositorySpin, null);
            }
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

#nullable disable
