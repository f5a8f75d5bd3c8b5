/*
 * Wraps a DevExpress SimpleAction so that its lifecycle hooks call the callbacks stored in
 * Options.Events, each with a context object. Each run gets one CustomMetadata instance, created
 * in OnExecuting and passed to every later context of that run. RaiseExecute is overridden without
 * calling the base. It fetches an object space from the adapter and passes it to the Execute
 * callback. It commits the object space only if the callback returns, and disposes it on every
 * path. Builder code configures the action through the explicit interface members, and
 * ValidateAndRegisterEvents must run before execution so that a missing Execute callback is
 * rejected early.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Options;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Actions.Helpers;
using VELTETOR.Enterprise.Xpo;
using System;
using VELTETOR.Utils.Metadata;

namespace VELTETOR.Enterprise.Xaf.Actions
{
    public class ElrivioSimpleActionWithObjectSpace : SimpleAction, IElrivioXafAction, IBuildXafAction, IGeneralActionOptionsOwner, IObjectSpaceActionOptionsOwner
    {
        /// <summary>
        /// Created fresh in OnExecuting and handed to the executing, execute, canceled, completed
        /// and executed contexts, so the handlers of one run share one instance.
        /// </summary>
        private CustomMetadata _custommetadata;
        public ElrivioSimpleActionWithObjectSpaceOptions Options { get; }
        /// <summary>
        /// Guards ValidateAndRegisterEvents so that the empty Execute handler is attached at most
        /// once, however often validation runs.
        /// </summary>
        private bool IsExecuteRegistered { get; set; }
        /// <summary>
        /// The owning controller comes from options.Adapter, so options and its Adapter must be
        /// non-null before the base constructor runs.
        /// </summary>
        internal ElrivioSimpleActionWithObjectSpace(ElrivioSimpleActionWithObjectSpaceOptions options, string id, string category)
            : base(options.Adapter.GetController(), id, category)
        {
            Options = options;
        }
        protected override void OnExecuting(System.ComponentModel.CancelEventArgs e)
        {
            // A new instance for each run keeps data set during an earlier execution out of this
            // one.
            _custommetadata = new CustomMetadata();
            base.OnExecuting(e);
            // The base runs first so that cancellation by other subscribers is already visible.
            // Once e.Cancel is set the configured callback is skipped, and it is also skipped when
            // none is configured.
            if (Options.Events.Executing != null &&!e.Cancel)
            {
                SimpleExecutingContext context = new SimpleExecutingContext(this, e, _custommetadata);
                Options.Events.Executing(context);
            }
        }
        protected override void OnExecuteCanceled(ActionBaseEventArgs e)
        {
            base.OnExecuteCanceled(e);
            if (Options.Events.ExecuteCanceled != null)
            {
                SimpleExecuteCanceledContext context = new SimpleExecuteCanceledContext(this, e, _custommetadata);
                Options.Events.ExecuteCanceled(context);
            }
            _custommetadata ??= null;
        }
        protected override void OnExecuteCompleted(ActionBaseEventArgs e)
        {
            base.OnExecuteCompleted(e);
            if (Options.Events.ExecuteCompleted != null)
            {
                SimpleExecuteCompletedContext context = new SimpleExecuteCompletedContext(this, e, _custommetadata);
                Options.Events.ExecuteCompleted(context);
            }
            _custommetadata ??= null;
        }
        protected override void OnExecuted(ActionBaseEventArgs e)
        {
            // The callback runs before base.OnExecuted, which is the reverse of the canceled and
            // completed hooks, where base runs first.
            if (Options.Events.Executed != null)
            {
                SimpleExecutedContext context = new SimpleExecutedContext(this, e, _custommetadata);
                Options.Events.Executed(context);
            }
            base.OnExecuted(e);
        }
        /// <summary>
        /// Has an empty body. ValidateAndRegisterEvents attaches it to Execute, but RaiseExecute
        /// never calls the base, so the real work runs through Options.Events.Execute.
        /// </summary>
        private static void ExecuteEventToTriggerRaiseExecuteMethod(object sender, SimpleActionExecuteEventArgs e) { }
        protected override void RaiseExecute(ActionBaseEventArgs eventArgs)
        {
            // This check repeats the one in ValidateAndRegisterEvents, so a run without a callback
            // fails before any wait form or object space is touched.
            if (Options.Events.Execute == null)
            {
                throw new InvalidOperationException("No execute handler! Call 'OnExecute' method in the controller (CreateActionCore override)!");
            }
            XafApplication application = Options.Adapter.GetApplication();
            try
            {
                if (Options.GeneralOptions.ShowWaitForm)
                {
                    application.ShowWaitForm();
                }
                // Read before the object space is obtained and the callback runs, so
                // CommitObjectSpace receives the state from before this execution.
                bool modified = Options.Adapter.IsObjectSpaceModified();
                IElrivioObjectSpace objectSpace = Options.Adapter.GetObjectSpace(Options.ObjectSpaceOptions);
                try
                {
                    // The arguments must be SimpleActionExecuteEventArgs; any other type throws
                    // InvalidCastException here, before the callback runs.
                    SimpleExecuteWithObjectSpaceContext context = new SimpleExecuteWithObjectSpaceContext(this, objectSpace, (SimpleActionExecuteEventArgs)eventArgs, _custommetadata);
                    Options.Events.Execute(context);
                    // Reached only when the callback returns normally. If the callback throws,
                    // nothing is committed, but the finally below still runs.
                    ActionAdapter.CommitObjectSpace(objectSpace, Options.ObjectSpaceOptions, modified);
                }
                finally
                {
                    // Runs whether or not the callback threw, but disposes only when the adapter
                    // says that these object space options call for it.
                    if (Options.Adapter.ShouldDisposeObjectSpace(Options.ObjectSpaceOptions) && objectSpace != null)
                    {
                        objectSpace.Dispose();
                    }
                }
                // Refresh happens only after a successful run. A null current object space ends
                // the method early, and the outer finally still hides the wait form.
                if (Options.GeneralOptions.RefreshObjectSpaceAfterExecution)
                {
                    IElrivioObjectSpace currentObjectSpace = Options.Adapter.GetObjectSpaceFromTheCurrentView();
                    if (currentObjectSpace == null)
                    {
                        return;
                    }
                    currentObjectSpace.Refresh();
                }
            }
            finally
            {
                // Called on every path, including when ShowWaitForm was off and when the callback
                // or commit threw.
                application.HideWaitForm();
            }
        }
        protected override void OnHandleException(Exception e)
        {
            _custommetadata ??= null;
            base.OnHandleException(e);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _custommetadata ??= null;
                // Detaches the handler that ValidateAndRegisterEvents attached.
                Execute -= ExecuteEventToTriggerRaiseExecuteMethod;
            }
            base.Dispose(disposing);
        }
        ActionBase IElrivioXafAction.Action => this;
        ActionOptionsGeneral IGeneralActionOptionsOwner.GeneralOptions => Options.GeneralOptions;
        ActionOptionsObjectSpace IObjectSpaceActionOptionsOwner.ObjectSpaceOptions => Options.ObjectSpaceOptions;
        /// <summary>
        /// Called while the action is being built. It throws when no Execute callback is
        /// configured, and otherwise attaches the empty handler once.
        /// </summary>
        void IElrivioXafAction.ValidateAndRegisterEvents()
        {
            if (Options.Events.Execute == null)
            {
                throw new InvalidOperationException($"Simple action '{Id}' does not have a execute handler! Call 'OnExecute' method in the controller (CreateActionCore override)!");
            }
            if (!IsExecuteRegistered)
            {
                Execute += ExecuteEventToTriggerRaiseExecuteMethod;
                IsExecuteRegistered = true;
            }
        }
        /// <summary>
        /// These explicit members forward to the inherited action properties, so builder code can
        /// set them through IBuildXafAction without wider public members.
        /// </summary>
        string IBuildXafAction.Caption { get => Caption; set => Caption = value; }
        string IBuildXafAction.ImageName { get => ImageName; set => ImageName = value; }
        string? IBuildXafAction.Category { get => Category; set => Category = value; }
        SelectionDependencyType IBuildXafAction.SelectionDependencyType { get => SelectionDependencyType; set => SelectionDependencyType = value; }
        string IBuildXafAction.ConfirmationMessage { get => ConfirmationMessage; set => ConfirmationMessage = value; }
        string? IBuildXafAction.Shortcut { get => Shortcut; set => Shortcut = value; }
        Nesting IBuildXafAction.TargetViewNesting { get => TargetViewNesting; set => TargetViewNesting = value; }
        Type? IBuildXafAction.TargetObjectType { get => TargetObjectType; set => TargetObjectType = value; }
        ViewType IBuildXafAction.TargetViewType { get => TargetViewType; set => TargetViewType = value; }
        DevExpress.ExpressApp.Templates.ActionItemPaintStyle IBuildXafAction.PaintStyle { get => PaintStyle; set => PaintStyle = value; }
        string IBuildXafAction.ToolTip { get => ToolTip; set => ToolTip = value; }
        TargetObjectsCriteriaMode IBuildXafAction.TargetObjectsCriteriaMode { get => TargetObjectsCriteriaMode; set => TargetObjectsCriteriaMode = value; }
    }
}
