/*
 * Tracks the tabbed documents of a WinForms XAF application. It keeps one DockingMetadata per
 * view-holder form in a concurrent dictionary and records which one is active. The internal
 * Trigger* methods are driven by document events. Adding or activating a document registers it and
 * hooks the ModificationsController save action, so the tab header shows a bold italic font and a
 * leading asterisk while changes are unsaved. Activation also runs pending or interval-based
 * refreshes before raising DocumentActivated. Deactivation posts an alert offering to save or go
 * back to an unsaved detail view, and removal resets the header and unhooks the save action.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Templates;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Validation;
using StoredView = VELTETOR.Enterprise.BusinessModelling.StoredView;
using System.Windows.Forms;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ModelOptions;
using VELTETOR.Enterprise.UI.Alert;
using ElrivioEditorManager = VELTETOR.Enterprise.ElrivioEditorManager;
using KnownListEditorType = VELTETOR.Enterprise.Xaf.Code.KnownListEditorType;
using ViewExtensions = VELTETOR.Enterprise.ViewExtensions;
using VELTETOR.Enterprise.Xaf.Code.Tags;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;
using System.Linq;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils.Exceptions;
using ListView = DevExpress.ExpressApp.ListView;
using View = DevExpress.ExpressApp.View;
using Document = DevExpress.XtraBars.Docking2010.Views.Tabbed.Document;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Docking;

public static class DockingDocumentHandler
{
    /// <summary>
    /// Metadata key set on the view tag only while an interval-based automatic refresh runs in
    /// HandleDocumentRefresh, and removed in a finally block even if the reload throws, so code
    /// reading the tag can tell that reload apart.
    /// </summary>
    public const string REFRESHING_CODE = "DockingDocumentHandler.Refreshing";

    /// <summary>
    /// Raised with a null sender, only at the end of TriggerDocumentActivated and only after
    /// registration and refresh handling left a non-null active document.
    /// </summary>
    public static event EventHandler<DockingDocumentArgs> DocumentActivated;


    /// <summary>
    /// Shared static state: set on activation and reset to null by every deactivation and removal,
    /// so it is null whenever no tab is active.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static DockingMetadata ActiveDocumentMetadata { get; private set; }

    /// <summary>
    /// Does nothing while the main window controller reports closing. Otherwise the order is:
    /// register or update the entry, restyle its header, run any pending or interval refresh,
    /// reload StoredView lists, then raise the event.
    /// </summary>
    internal static void TriggerDocumentActivated(XafApplication application, DocumentEventArgs e)
    {
        if (GeneralWinMainWindowController.IsClosing)
            return;

        // AddActiveDocument returns null when the document's form is not an IViewHolder, which
        // ends the handling here.
        ActiveDocumentMetadata = AddActiveDocument(application, e);

        if (ActiveDocumentMetadata is null)
            return;

        HandleShowingUnsavedDocument(ActiveDocumentMetadata);

        HandleDocumentRefresh(ActiveDocumentMetadata);

        // Checked again because the refresh step can close the view, and this static property is
        // cleared by the deactivation and removal handlers.
        if (ActiveDocumentMetadata is null)
            return;

        // List views whose object type is StoredView or derived from it are reloaded on every
        // activation, whatever ForceRefreshRequested or the automatic refresh interval say.
        if (ActiveDocumentMetadata.ViewHolder?.View is ListView lv &&
            lv.ObjectTypeInfo is not null &&
            typeof(StoredView).IsAssignableFrom(lv.ObjectTypeInfo.Type))
        {
            lv.RefreshDataSource();
        }

        DocumentActivated?.Invoke(null, new DockingDocumentArgs(ActiveDocumentMetadata));
    }

    /// <summary>
    /// Registers a newly added tab and styles its header without touching ActiveDocumentMetadata or
    /// refreshing anything.
    /// </summary>
    internal static void TriggerDocumentAdded(XafApplication application, DocumentEventArgs e)
    {
        var metaData = AddActiveDocument(application, e);
        if (metaData is not null)
            HandleShowingUnsavedDocument(metaData);
    }

    /// <summary>
    /// Drops the entry keyed by the form and detaches SaveAction_Changed so the save action stops
    /// restyling a closed tab. The form's TextChanged and Disposed handlers are detached separately
    /// when the form is disposed.
    /// </summary>
    private static void RemoveDocument(DocumentEventArgs e)
    {
        if (e.Document is not null)
        {
            if (e.Document.Form is IViewHolder formController && ActiveDocuments.Remove(formController, out var dockingMetadata))
            {
                if (dockingMetadata?.SaveAction is not null)
                {
                    dockingMetadata.SaveAction.Changed -= SaveAction_Changed;
                    dockingMetadata.SaveAction = null;
                }
            }
        }
    }

    /// <summary>
    /// Pure lookup: unlike AddActiveDocument it never creates an entry, and returns null for
    /// unknown or non-view-holder forms.
    /// </summary>
    private static DockingMetadata FindDocument(DocumentEventArgs e)
    {
        DockingMetadata result = null;

        if (e.Document?.Form is IViewHolder formController)
        {
            ActiveDocuments.TryGetValue(formController, out result);
        }

        return result;
    }
    /// <summary>
    /// Get-or-create keyed by the form. Document and Application are overwritten on every call, so
    /// an existing entry always reflects the latest event arguments.
    /// </summary>
    private static DockingMetadata AddActiveDocument(XafApplication application, DocumentEventArgs e)
    {
        DockingMetadata result = null;
        if (e.Document?.Form is IViewHolder formViewHolder)
        {
            var document = e.Document as Document;
            if (!ActiveDocuments.TryGetValue(formViewHolder, out result))
            {
                result = new DockingMetadata()
                {
                    ViewHolder = formViewHolder
                };

                ActiveDocuments[formViewHolder] = result;
            }

            result.Document = document;
            result.Application = application;
        }

        return result;
    }

    /// <summary>
    /// Only documents already tracked can raise the unsaved-record alert, but the active document
    /// is cleared in every case.
    /// </summary>
    internal static void TriggerDocumentDeactivated(XafApplication application, DocumentEventArgs e)
    {
        var document = FindDocument(e);
        if (document is not null)
        {
            HandleDocumentDeactivatedShowingUnsavedDocuments(document);
        }

        ActiveDocumentMetadata = null;
    }

    internal static void TriggerDocumentRemoved(XafApplication application, DocumentEventArgs e)
    {
        // The header is reset while the entry and its document are still available, before
        // RemoveDocument unhooks the save action.
        HandleDocumentRemovedShowingUnsavedDocuments(application, e);
        RemoveDocument(e);
        ActiveDocumentMetadata = null;
    }

    /// <summary>
    /// Keyed by the form instance seen as IViewHolder. Entries live from the first add or
    /// activation until the document is removed.
    /// </summary>
    static ConcurrentDictionary<IViewHolder, DockingMetadata> ActiveDocuments { get; } = new ConcurrentDictionary<IViewHolder, DockingMetadata>();
    /// <summary>
    /// Types listed here skip only the interval-based automatic refresh; forced refreshes still run
    /// for them.
    /// </summary>
    public static List<Type> ExcludedTypesFromGlobalAutomaticRefresh { get; } = new List<Type>();

    /// <summary>
    /// Flags every tracked document so each one reloads on its next activation in
    /// HandleDocumentRefresh, and optionally refreshes the active one right away. The result is
    /// built from the dictionary values at return time.
    /// </summary>
    public static DocumentRefreshResult RequestDocumentRefreshOnActivation(DocumentRefreshRequest request)
    {
        var activeDocumentRefreshed = false;

        foreach (var document in ActiveDocuments.Values)
        {
            document.ForceRefreshRequested = true;
        }

        // With a default request (ImmediateRefreshActiveDocument true), the active tab reloads
        // now. If its object space holds changes, its flag stays set instead.
        if (ActiveDocumentMetadata is not null && request.ImmediateRefreshActiveDocument)
        {
            activeDocumentRefreshed = TryRefreshCurrentlyActiveDocument();
        }

        return new DocumentRefreshResult(activeDocumentRefreshed, ActiveDocumentMetadata, ActiveDocuments.Values);
    }

    public static DockingMetadata GetActiveDocument()
    {
        return ActiveDocumentMetadata;
    }

    public static IEnumerable<DockingMetadata> GetActiveDocuments()
    {
        return ActiveDocuments.Values;
    }

    /// <summary>
    /// Reloads only when the view and its object space exist and the object space is unmodified; it
    /// then clears the flag and stamps the time. Otherwise the flag is set so the reload happens on
    /// a later activation. Returns true only when a reload actually ran.
    /// </summary>
    public static bool TryRefreshCurrentlyActiveDocument()
    {
        var activeDocumentRefreshed = false;

        if (ActiveDocumentMetadata != null)
        {
            if (ActiveDocumentMetadata.ViewHolder.View != null && ActiveDocumentMetadata.ViewHolder.View.ObjectSpace != null
                && !ActiveDocumentMetadata.ViewHolder.View.ObjectSpace.IsModified)
            {
                ActiveDocumentMetadata.ViewHolder.View.RefreshDataSource();
                ActiveDocumentMetadata.ForceRefreshRequested = false;
                ActiveDocumentMetadata.LastDateRefreshed = DateTime.Now;
                activeDocumentRefreshed = true;
            }
            else
            {
                ActiveDocumentMetadata.ForceRefreshRequested = true;
            }
        }

        return activeDocumentRefreshed;
    }

    /// <summary>
    /// Only changes to the Active state restyle the header here. The owning entry is found by
    /// matching its SaveAction instance across all tracked documents.
    /// </summary>
    private static void SaveAction_Changed(object sender, ActionChangedEventArgs e)
    {
        if (e.ChangedPropertyType == ActionChangedType.Active)
        {
            if (sender is SimpleAction saveAction &&
                GetActiveDocuments().FirstOrDefault(x => x.SaveAction == saveAction) is DockingMetadata activeAction &&
                activeAction.Document is not null)
                ChangeDocumentHeader(activeAction.Document, saveAction);
        }
    }

    /// <summary>
    /// A view counts as modified only when its save action is both enabled and active. A null
    /// metadata or null save action yields false.
    /// </summary>
    private static bool IsViewModified(DockingMetadata metadata)
    {
        return metadata?.SaveAction?.Enabled == true && metadata.SaveAction.Active;
    }

    /// <summary>
    /// Applies only to root views with object type info. The save action is looked up once; after
    /// that SaveAction is non-null, so the three handlers are attached only once per entry.
    /// </summary>
    public static void HandleShowingUnsavedDocument(DockingMetadata metadata)
    {
        if (metadata.ViewHolder.View?.IsRoot == true && metadata.ViewHolder.View.ObjectTypeInfo is not null)
        {
            if (metadata.SaveAction is null)
            {
                // FindWindowByForm returns null for disposed forms or other show-view strategies.
                // SaveAction then stays null, and the lookup is retried on the next add or
                // activation.
                var window = FindWindowByForm(metadata.Application, metadata.Document.Form);
                if (window is not null)
                {
                    metadata.SaveAction = window.GetController<ModificationsController>()?.SaveAction;

                    if (metadata.SaveAction is not null)
                    {
                        // Re-applies the header whenever the form text changes, so the asterisk
                        // and font come back after caption updates.
                        metadata.Document.Form.TextChanged += TextChanged;
                        metadata.Document.Form.Disposed += Form_Disposed;
                        metadata.SaveAction.Changed += SaveAction_Changed;
                    }
                }
            }

            if (metadata.SaveAction is not null)
                ChangeDocumentHeader(metadata.Document, metadata.SaveAction);
        }

        void TextChanged(object formSender, EventArgs formArgs)
        {
            if (metadata.SaveAction is not null && metadata.Document is not null)
            {
                ChangeDocumentHeader(metadata.Document, metadata.SaveAction);
            }
        }

        // Both handlers are local functions capturing the same metadata closure, so these removals
        // match the delegates added earlier.
        void Form_Disposed(object formSender, EventArgs formArgs)
        {
            (formSender as Form).TextChanged -= TextChanged;
            (formSender as Form).Disposed -= Form_Disposed;
        }
    }

    /// <summary>
    /// Dirty state means the save action is active and enabled: the normal and hot-tracked headers
    /// turn bold italic and the caption gains one leading '*'. Any other state, including a null
    /// save action, restores a regular font and strips one '*'. Font deltas are written only when
    /// they differ. Example: "Order 5" becomes "*Order 5", stays "*Order 5" on repeat calls, and
    /// returns to "Order 5" when clean.
    /// </summary>
    private static void ChangeDocumentHeader(Document document, SimpleAction saveAction)
    {
        if (document is null)
            return;

        if (saveAction?.Active == true && saveAction.Enabled)
        {
            if (document.Appearance is not null)
            {
                if (document.Appearance.Header.FontStyleDelta != (FontStyle.Bold | FontStyle.Italic) || document.Appearance.HeaderHotTracked.FontStyleDelta != (FontStyle.Bold | FontStyle.Italic))
                {
                    document.Appearance.Header.FontStyleDelta = FontStyle.Bold | FontStyle.Italic;
                    document.Appearance.HeaderHotTracked.FontStyleDelta = FontStyle.Bold | FontStyle.Italic;
                }
            }


            // An empty or whitespace caption is prefixed too, so "" becomes "*".
            if (string.IsNullOrWhiteSpace(document.Caption) ||
               !document.Caption.StartsWith('*'))
            {
                document.Caption = "*" + document.Caption;
            }
        }
        else
        {
            if (document.Appearance is not null)
            {
                if (document.Appearance.Header.FontStyleDelta != FontStyle.Regular || document.Appearance.HeaderHotTracked.FontStyleDelta != FontStyle.Regular)
                {
                    document.Appearance.Header.FontStyleDelta = FontStyle.Regular;
                    document.Appearance.HeaderHotTracked.FontStyleDelta = FontStyle.Regular;
                }
            }

            if (!string.IsNullOrWhiteSpace(document.Caption) && document.Caption.StartsWith('*'))
            {
                document.Caption = document.Caption[1..];
            }
        }
    }
    private static void HandleDocumentRemovedShowingUnsavedDocuments(XafApplication application, DocumentEventArgs e)
    {
        // Passing a null save action forces the clean style, so a removed root tab never keeps the
        // unsaved marker.
        var view = (e.Document.Form as IViewHolder);
        if (view is not null)
        {
            if (e.Document is Document document)
            {
                if (view.View?.IsRoot == true)
                {
                    ChangeDocumentHeader(document, null);
                }
            }
        }
    }

    /// <summary>
    /// Alerts only when the tab control exists and is not disposing, the view is root, a detail
    /// view is found directly or as a list view's EditView, and the save action reports
    /// modifications.
    /// </summary>
    public static void HandleDocumentDeactivatedShowingUnsavedDocuments(DockingMetadata metadata)
    {
        if (metadata.Document.Control != null && !metadata.Document.Control.Disposing)
        {
            if (metadata.ViewHolder.View?.IsRoot == true)
            {
                DetailView detailView = GetDetailViewFromActiveView(metadata.ViewHolder.View);

                if (detailView != null && IsViewModified(metadata))
                {
                    // Drops the unsaved marker for the message text; [1..^0] is the same as [1..],
                    // so "*Order 5" becomes "Order 5".
                    var caption = metadata.Document.Caption.StartsWith('*') ? metadata.Document.Caption[1..^0] : metadata.Document.Caption;
                    var alert = new ElrivioAlertInfo(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_View_DocumentDeactivated_Leaving_Record_Caption, string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_View_DocumentDeactivated_Leaving_Unsaved_Record, Environment.NewLine, caption));
                    var tag = "LEAVING_UNSAVED_RECORD_";

                    string id = null;

                    // The record id comes from whichever identifier interface the object
                    // implements. A null current object leaves id null, which concatenates as
                    // empty.
                    if (detailView.CurrentObject is not null)
                    {
                        if (detailView.CurrentObject is IGuidIdentifiedObject guid)
                            id = guid.Guid.ToString();
                        else if (detailView.CurrentObject is IIntIdentifiedObject integer)
                            id = integer.Id.ToString();
                        else if (detailView.CurrentObject is IInt64IdentifiedObject lng)
                            id = lng.Id.ToString();
                        else
                        {
                            // Objects without a known identifier get a fresh random id, so each of
                            // their deactivations yields a distinct alert id.
                            id = Guid.NewGuid().ToString();
                        }
                    }

                    // Example: an object with integer Id 42 in detail view "Order_DetailView"
                    // gives "LEAVING_UNSAVED_RECORD_42_Order_DetailView".
                    var alertId = tag + id + "_" + detailView.Id;

                    // The save button checks again at click time, since the record may have been
                    // saved since the alert appeared. It validates the current object in the
                    // "Save" context for errors. If invalid, it brings the tab forward and throws
                    // the validation exception. If valid, it executes the save action with the
                    // wait form hidden again in finally. If already saved, it throws a user
                    // exception with code 1001.
                    var saveButton = ElrivioAlertButton.CreateSaveButton(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_View_DocumentDeactivated_Save, () =>
                    {
                        if (IsViewModified(metadata))
                        {
                            var objectSpace = detailView.ObjectSpace.ToElrivioObjectSpace();

                            var validation =
                                detailView.CurrentObject == null
                                ? null
                                : objectSpace.ElrivioUnitOfWork.ValidateTargetObjects(new object[] { detailView.CurrentObject }, "Save", false, true, true, ValidationResultType.Error);

                            if (validation != null && validation.State == ValidationState.Invalid)
                            {
                                metadata.Document.Form.Activate();
                                throw new Xpo.ExtendedValidationException(validation);
                            }
                            else
                            {
                                try
                                {
                                    metadata.Application.ShowWaitForm();
                                    metadata.SaveAction.DoExecute();
                                }
                                finally
                                {
                                    metadata.Application.HideWaitForm();
                                }
                            }
                        }
                        else
                            throw ResponsibleActorException.User(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_DockingDocumentHandler_HandleDocumentDeactivatedShowingUnsavedDocuments_AlreadySaved, caption), null, 1001);
                    }, true);

                    // The go-to button brings the tab's form forward while the detail view still
                    // has an object space. Otherwise it reports that the tab is already closed by
                    // throwing a user exception.
                    var gotoButton = new ElrivioAlertButton(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_View_DocumentDeactivated_Open_Related_Record, "Alert_GoToUnsavedObject", () =>
                    {
                        if (detailView is not null && detailView.ObjectSpace is not null)
                        {
                            metadata.Document.Form.Activate();
                        }
                        else
                        {
                            throw ResponsibleActorException.User(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_View_DocumentDeactivated_Tab_Already_Closed, caption), null, 1001);
                        }

                    }, true);

                    alert.Buttons.Add(saveButton);
                    alert.Buttons.Add(gotoButton);

                    metadata.Application.ShowAlert(alert, alertId, false);
                }
            }
        }
    }

    /// <summary>
    /// Returns the view itself if it is a DetailView, or a list view's EditView, which may be null.
    /// Any other view type gives null.
    /// </summary>
    static DetailView GetDetailViewFromActiveView(View view)
    {
        DetailView dv = null;

        if (view is DetailView ev)
        {
            dv = ev;
        }
        else if (view is ListView lv)
        {
            dv = lv.EditView;
        }

        return dv;
    }

    /// <summary>
    /// Forced path: reload unless the object space is modified. The flag is cleared and the time
    /// stamped even when the reload is skipped. Automatic path: requires a model implementing
    /// IModelGlobalRefreshView with refresh enabled, a type not excluded, and a list editor that is
    /// not the grid.
    /// </summary>
    private static void HandleDocumentRefresh(DockingMetadata metadata)
    {
        var view = metadata.ViewHolder.View;

        if (view is not null)
        {
            var type = view.ObjectTypeInfo;

            if (type is not null && type.Type != null)
            {
                try
                {
                    if (metadata.ForceRefreshRequested)
                    {
                        if (!metadata.ViewHolder.View.ObjectSpace.IsModified)
                            metadata.ViewHolder.View.RefreshDataSource();

                        metadata.ForceRefreshRequested = false;
                        metadata.LastDateRefreshed = DateTime.Now;
                    }
                    else
                    {
                        if (metadata.ViewHolder.View?.Model is IModelGlobalRefreshView refreshModel &&
                            refreshModel.GlobalAutomaticRefreshEnabled &&
                            !ExcludedTypesFromGlobalAutomaticRefresh.Contains(metadata.ViewHolder.View.ObjectTypeInfo.Type))
                        {
                            if (!(metadata.ViewHolder.View is ListView lv &&
                                ElrivioEditorManager.GetKnownListEditorType(lv) == KnownListEditorType.Grid))
                            {
                                if (metadata.ViewHolder.View.ObjectSpace is not null)
                                {
                                    // No reload on the first activation, because LastDateRefreshed
                                    // is still null. Example: with a 5 minute interval and a last
                                    // refresh at 10:00, activating at 10:06 reloads and stamps
                                    // 10:06, while activating at 10:04 does nothing. The
                                    // comparison is strict.
                                    if (metadata.LastDateRefreshed.HasValue && !metadata.ViewHolder.View.ObjectSpace.IsModified)
                                    {
                                        if (TimeSpan.FromMinutes(refreshModel.GlobalAutomaticRefreshIntervalInMinutes) < DateTime.Now - metadata.LastDateRefreshed)
                                        {
                                            var viewTag = metadata.ViewHolder.View.GetViewTag();
                                            viewTag.SetMetadataValue(REFRESHING_CODE, true);
                                            try
                                            {
                                                metadata.ViewHolder.View.RefreshDataSource();
                                                metadata.LastDateRefreshed = DateTime.Now;
                                            }
                                            finally
                                            {
                                                viewTag.RemoveMetadataValue(REFRESHING_CODE);
                                            }
                                        }

                                    }
                                }

                                // Starts the interval clock at the first qualifying activation,
                                // even when the object space is missing or modified.
                                if (!metadata.LastDateRefreshed.HasValue)
                                {
                                    metadata.LastDateRefreshed = DateTime.Now;
                                }
                            }
                        }
                    }

                }
                // Occurs when a change is made and a part of the system attempts to refresh the ListView
                catch (DevExpress.Xpo.Exceptions.CannotLoadObjectsException)
                {
                    // After the warning the view is closed, so the tab for the vanished record
                    // does not stay open.
                    metadata.Application.ShowWarning(LocalizationResource.ThisRecordHasBeenDeletedClosingTheTabTheTabWillNowBeClosed);

                    metadata.ViewHolder?.View?.Close(false);
                }
            }
        }
    }

    /// <summary>
    /// Linear search of the strategy's windows for the same form instance. Returns null for a null
    /// or disposed form, a null application, or a strategy not derived from
    /// WinShowViewStrategyBase.
    /// </summary>
    private static WinWindow FindWindowByForm(XafApplication application, Form form)
    {
        if (form is not null && !form.IsDisposed && application is not null)
        {
            if (application.ShowViewStrategy is WinShowViewStrategyBase strategyBase)
            {
                foreach (var window in strategyBase.Windows)
                {
                    if (window.Form == form)
                    {
                        return window;
                    }
                }
            }
        }

        return null;
    }
}
