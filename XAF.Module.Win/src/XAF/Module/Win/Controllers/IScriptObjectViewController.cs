/*
 * Adds to views of IScriptObject an action that test-runs the current object's script.
 * UpdateActionAvailability disables the action when that script is null or empty. When the action
 * runs, it fetches the current object through the action's object space and rejects a blank
 * script. It then passes the object to ScriptExecutor.ValidateScripts and shows an info message if
 * no exception escapes. The wait form shown during the test is hidden in a finally block, so it
 * also closes when validation throws.
 */
#nullable enable
using DevExpress.ExpressApp;
using DevExpress.Persistent.Base;
using VELTETOR.BOMES.Persistent.FactoryData.Scripting;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Persistent;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Exceptions;
using System.Diagnostics.CodeAnalysis;
using XAF.Module.Win.Localization;

namespace XAF.Module.Win.Controllers {
    public class IScriptObjectViewController : ElrivioViewController {
        private System.ComponentModel.IContainer components;

        [SuppressMessage("ReSharper", "UseObjectOrCollectionInitializer")]
        public IScriptObjectViewController() {
            InitializeComponent();
        }

        protected override void OnActivated() {
            base.OnActivated();
        }

        protected override void OnViewControlsCreated() {
            base.OnViewControlsCreated();
        }

        protected override void OnDeactivated() {
            base.OnDeactivated();
        }

        protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker) {
            base.UpdateActionAvailability(changeInvoker);
            // The localized message is the key of the Enabled item, so the action stays disabled
            // while that key is false.
            var currentObject = GetCurrentObject<IScriptObject>();
            // A whitespace-only script still counts as non-empty here; ExecutionTest then rejects
            // it with the same message.
            bool isScriptEmpty = string.IsNullOrEmpty(currentObject?.Script);

            ScriptableObjectExecutionTestAction.Enabled.SetItemValue(LocalizationResource.FormulaIsEmptyItIsNotPossibleToTestIt, !isScriptEmpty);
        }

        public ElrivioSimpleActionWithObjectSpace ScriptableObjectExecutionTestAction { get; private set; }

        protected override void CreateActionsCore(XafActionFactory factory) {
            base.CreateActionsCore(factory);

            // The action needs exactly one selected object and runs ExecutionTest with the object
            // space that its execution context supplies.
            ScriptableObjectExecutionTestAction = factory
                .CreateSimpleActionWithObjectSpace(nameof(ScriptableObjectExecutionTestAction), SecurityMode.Asking)
                .SetSelectionDependency(DevExpress.ExpressApp.Actions.SelectionDependencyType.RequireSingleObject)
                .OnExecute((context) => ExecutionTest(context.ObjectSpace))
                .Build();
        }

        private void ExecutionTest(IElrivioObjectSpace objectSpace) {
            try {
                Application.ShowWaitForm();

                // The object is read through the action's object space rather than the view's.
                var currentObject = GetCurrentObject<IScriptObject>(objectSpace);
                if (currentObject is not null) {
                    
                    if (string.IsNullOrWhiteSpace(currentObject.Script)) {
                        throw ModelValidationException.User(LocalizationResource.FormulaIsEmptyItIsNotPossibleToTestIt);
                    }

                    // The single object is wrapped as a sequence because ValidateScripts takes a
                    // collection.
                    ScriptExecutor.ValidateScripts(currentObject.ToEnumerable(), null);

                    // The wait form is hidden before the info message is shown, and the finally
                    // block then calls HideWaitForm a second time.
                    Application.HideWaitForm();
                    Application.ShowInfo(LocalizationResource.ScriptExecutionTest, LocalizationResource.ScriptExecutionTestCaption);
                }
            }
            finally {
                Application.HideWaitForm();
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Setting TargetObjectType limits this controller to views whose objects are
        /// IScriptObject.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            TargetObjectType = typeof(IScriptObject);
        }

    }
}
