/*
 * Win-side base for view logic that owns a WinViewHolder and reports which list editor the current
 * view uses. CreateViewHolder stores the holder it returns in a private property, which the new
 * ViewHolder property exposes typed as WinViewHolder. DisposeViewHolder disposes that holder and
 * clears it before the base cleanup runs. The editor checks read the holder's tag: the plain
 * overloads compare ListEditorType, and the out overloads hand off to the tag's ListEditorWrapper.
 * The same file holds AddCustomColumnDialogViewLogic, which copies the nested list's selection
 * into the dialog and enables the accept action only for an allowed selection count.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.XtraNavBar;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraScheduler;
using DevExpress.XtraTreeList.Nodes;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Code.Tags;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Logic;
using VELTETOR.Enterprise.Xaf.Win.Code;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.ViewManagement;

namespace VELTETOR.Enterprise.Xaf.Win.Logic
{
    public class ElrivioWinViewLogic : ElrivioViewLogic
    {
        /// <summary>
        /// Hides the base ViewHolder with the Win type; it reads the private property, so it is
        /// null before CreateViewHolder runs and again after DisposeViewHolder.
        /// </summary>
        protected new WinViewHolder? ViewHolder => ViewHolderInternal;

        private WinViewHolder? ViewHolderInternal { get; set; }

        protected override ViewHolder CreateViewHolder(View view)
        {
            ViewHolderInternal = new WinViewHolder(view);
            return ViewHolderInternal;
        }

        protected override void DisposeViewHolder()
        {
            // Clearing the property after disposal makes a second call a no-op, and every editor
            // check returns false afterwards.
            if (ViewHolderInternal is not null)
            {
                ViewHolderInternal.Dispose();
                ViewHolderInternal = null;
            }

            base.DisposeViewHolder();
        }

        protected override void DisposeCore()
        {
            base.DisposeCore();
        }

        public bool IsGridLikeListEditor()
        {
            // Without a holder or tag the answer is false; otherwise both Grid and Tree count as
            // grid-like here.
            if (ViewHolder is null || ViewHolder.Tag is null)
                return false;

            return ((IViewTag)ViewHolder.Tag).ListEditorType == KnownListEditorType.Grid
                || ((IViewTag)ViewHolder.Tag).ListEditorType == KnownListEditorType.Tree;
        }

        /// <summary>
        /// The answer comes from the wrapper, not from ListEditorType, so it can differ from the
        /// plain overload; wrapper is null whenever the holder, tag or wrapper is missing.
        /// </summary>
        public bool IsGridLikeListEditor(out IGridLikeListEditorWrapper? wrapper)
        {
            if (ViewHolder is not null 
                && ViewHolder.Tag is not null
                && ViewHolder.Tag.ListEditorWrapper is not null)
            {
                return ViewHolder.Tag.ListEditorWrapper.IsGridLikeListEditor(out wrapper);
            }

            wrapper = null;
            return false;
        }

        /// <summary>
        /// Check if current ListView is DevExpress GridListEditor type.
        /// <para><br/>See <see cref="KnownListEditorType.Grid"/>, 
        /// which checked in <see cref="IViewTag.ListEditorType"/> property.</para>
        /// </summary>
        public bool IsGridListEditor()
        {
            if (ViewHolder is null || ViewHolder.Tag is null)
                return false;

            return ((IViewTag)ViewHolder.Tag).ListEditorType == KnownListEditorType.Grid;
        }

        /// <summary>
        /// Works like the grid-like overload but asks the wrapper for a plain grid; the out value
        /// is null when anything along the chain is missing.
        /// </summary>
        public bool IsGridListEditor(out IGridListWrapper? wrapper)
        {
            if (ViewHolder is not null 
                && ViewHolder.Tag is not null
                && ViewHolder.Tag.ListEditorWrapper is not null)
            {
                return ViewHolder.Tag.ListEditorWrapper.IsGridListEditor(out wrapper);
            }

            wrapper = null;
            return false;
        }

        public bool IsTreeListEditor()
        {
            if (ViewHolder is null || ViewHolder.Tag is null)
                return false;

            return ((IViewTag)ViewHolder.Tag).ListEditorType == KnownListEditorType.Tree;
        }

        public bool IsPivotGridListEditor()
        {
            if (ViewHolder is null || ViewHolder.Tag is null)
                return false;

            return ((IViewTag)ViewHolder.Tag).ListEditorType == KnownListEditorType.PivotGrid;
        }

        /// <summary>
        /// Same pattern for the pivot grid: the wrapper decides, and wrapper is null when the
        /// holder, tag or wrapper is absent.
        /// </summary>
        public bool IsPivotGridListEditor(out IPivotGridListWrapper? wrapper)
        {
            if (ViewHolder is not null 
                && ViewHolder.Tag is not null
                && ViewHolder.Tag.ListEditorWrapper is not null)
            {
                return ViewHolder.Tag.ListEditorWrapper.IsPivotGridListEditor(out wrapper);
            }

            wrapper = null;
            return false;
        }

        public bool IsSchedulerListEditor()
        {
            // Answered by GeneralController rather than the view holder, so this result does not
            // depend on whether a holder exists.
            return GeneralController.IsSchedulerListEditor();
        }

        /// <summary>
        /// Null when no holder has been created or after it was disposed.
        /// </summary>
        public IWinViewTag? GetWinViewTag() => ViewHolder?.Tag;
    }

    public class AddCustomColumnDialogViewLogic : ElrivioWinViewLogic
    {
        /// <summary>
        /// Looked up from the frame on activation; while it is null, UpdateAcceptActionAvailability
        /// changes nothing.
        /// </summary>
        private DevExpress.ExpressApp.SystemModule.DialogController? DialogController { get; set; }

        public AddCustomColumnDialogViewLogic()
        {
            TargetObjectType = typeof(AddCustomColumnDialog);
            ViewType = ViewType.DetailView;
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            if (IsDetailView(out var detailView))
            {
                var dialog = GetCurrentObject<AddCustomColumnDialog>();

                if (dialog is not null)
                {
                    // Removing before adding keeps a repeated activation from attaching the
                    // handler twice; removing a handler that was never attached does nothing.
                    dialog.PropertyChanged -= Dialog_PropertyChanged;
                    dialog.PropertyChanged += Dialog_PropertyChanged;
                }

                DialogController = Frame.GetController<DevExpress.ExpressApp.SystemModule.DialogController>();
                UpdateAcceptActionAvailability();

                var editor = detailView.FindItem("CustomProperties") as ListPropertyEditor;

                // The nested list view may not exist yet; in that case wiring waits for
                // ControlCreated.
                if (editor!.ListView is not null)
                {
                    HandleListViewEvents(editor.ListView, dialog!);
                }
                else
                {
                    editor.ControlCreated += editor_ControlCreated;
                }

                void editor_ControlCreated(object? sender, EventArgs e)
                {
                    // The local handler detaches itself first, so the list is wired once even if
                    // the control is created again.
                    editor!.ControlCreated -= editor_ControlCreated;

                    HandleListViewEvents(editor.ListView, dialog!);
                }
            }
        }

        private void HandleListViewEvents(ListView listView, AddCustomColumnDialog dialog)
        {
            // The same remove-then-add guard against double subscription used for the dialog.
            listView.SelectionChanged -= ListView_SelectionChanged;
            listView.SelectionChanged += ListView_SelectionChanged;
        }

        protected override void OnDeactivated()
        {
            if (IsDetailView(out var detailView))
            {
                var editor = detailView.FindItem("CustomProperties") as ListPropertyEditor;

                // Only an existing list view can hold the selection handler, so there is nothing
                // to remove otherwise.
                if (editor!.ListView is not null)
                {
                    editor.ListView.SelectionChanged -= ListView_SelectionChanged;
                }

                var dialog = GetCurrentObject<AddCustomColumnDialog>();

                if (dialog is not null)
                {
                    dialog.PropertyChanged -= Dialog_PropertyChanged;
                }
            }

            base.OnDeactivated();
        }

        private void ListView_SelectionChanged(object? sender, EventArgs e)
        {
            if (IsDetailView(out var detailView))
            {
                var dialog = detailView.GetCurrentObject() as AddCustomColumnDialog;

                if (dialog is not null)
                {
                    if (sender is ListView source)
                    {
                        // OfType keeps only CustomProperty objects from the selection before it is
                        // handed to the dialog; the accept state is then recomputed from the
                        // dialog's updated selection.
                        dialog.SetSelection(source.GetSelectedObjects().OfType<CustomProperty>());
                        UpdateAcceptActionAvailability(dialog);
                    }
                }
            }
        }

        private void Dialog_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            UpdateAcceptActionAvailability();
        }

        private void UpdateAcceptActionAvailability()
        {
            var dialog = GetCurrentObject<AddCustomColumnDialog>();
            UpdateAcceptActionAvailability(dialog);
        }

        /// <summary>
        /// AcceptAction.Enabled is a keyed set of conditions, and the action is enabled only when
        /// all are true. Each branch sets or removes both keys so that a reason left over from an
        /// earlier state cannot linger.
        /// </summary>
        private void UpdateAcceptActionAvailability(AddCustomColumnDialog? dialog)
        {
            if (DialogController is not null)
            {
                const string EMPTY = "Empty current object (AddCustomColumnDialog)!";
                const string INVALID_COUNT = "Selection must contains between 1 and 20 objects!";

                if (dialog is null)
                {
                    // Without a current object the action is blocked under EMPTY, and the count
                    // reason is dropped because there is no selection to judge.
                    DialogController.AcceptAction.Enabled[EMPTY] = false;
                    DialogController.AcceptAction.Enabled.RemoveItem(INVALID_COUNT);
                }
                else
                {
                    if (dialog.Source != CustomColumnSource.CustomSchema)
                    {
                        // Other sources do not use the property selection, so both reasons are
                        // cleared and the selection size is irrelevant.
                        DialogController.AcceptAction.Enabled.RemoveItem(EMPTY);
                        DialogController.AcceptAction.Enabled.RemoveItem(INVALID_COUNT);
                    }
                    else
                    {
                        DialogController.AcceptAction.Enabled.RemoveItem(EMPTY);
                        // For CustomSchema, 1 to 20 selected properties allow accepting; for
                        // example 0 or 21 gives false and 5 gives true.
                        DialogController.AcceptAction.Enabled[INVALID_COUNT] =
                            dialog.SelectedCustomProperties.Count > 0
                            && dialog.SelectedCustomProperties.Count < 21;
                    }
                }
            }
        }
    }
}
