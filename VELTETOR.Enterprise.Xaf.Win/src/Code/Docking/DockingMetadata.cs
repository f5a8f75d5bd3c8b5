/*
 * Holds the per-tab state that DockingDocumentHandler keeps, plus the request and result types of
 * its refresh-on-activation call.
 */
using System;
using System.Collections.Generic;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Templates;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Docking;

public class DockingMetadata
{
    public XafApplication Application { get; set; }
    public IViewHolder ViewHolder { get; set; }
    public Document Document { get; set; }
    /// <summary>
    /// Set when a refresh is requested or an immediate refresh is deferred; cleared when the
    /// document is refreshed on activation.
    /// </summary>
    public bool ForceRefreshRequested { get; set; }
    /// <summary>
    /// Null until the first qualifying activation; interval-based refresh is measured from this
    /// value.
    /// </summary>
    public DateTime? LastDateRefreshed { get; internal set; }
    /// <summary>
    /// Looked up once from the window's ModificationsController; its Active and Enabled state
    /// drives the unsaved header and the leaving alert.
    /// </summary>
    internal SimpleAction SaveAction { get; set; }
}

public class DocumentRefreshRequest
{
    [System.ComponentModel.DefaultValue(true)]
    public bool ImmediateRefreshActiveDocument { get; set; }

    public DocumentRefreshRequest()
    {
        // Defaults to true, matching the attribute, so the active tab is reloaded immediately
        // unless the caller opts out.
        ImmediateRefreshActiveDocument = true;
    }
}

public class DocumentRefreshResult
{
    public bool WasActiveDocumentRefreshed { get; }

    public DockingMetadata ActiveDocument { get; }
    public IReadOnlyList<DockingMetadata> AllDocuments { get; }
    public IReadOnlyList<DockingMetadata> ModifiedDocuments { get; }

    /// <summary>
    /// Documents without a view are dropped from both lists. ModifiedDocuments is the subset whose
    /// object space reports modifications.
    /// </summary>
    internal DocumentRefreshResult(bool activeDocumentRefreshed, DockingMetadata activeDocument, IEnumerable<DockingMetadata> allDocuments)
    {
        WasActiveDocumentRefreshed = activeDocumentRefreshed;
        ActiveDocument = activeDocument;

        var allDocumentsList = new List<DockingMetadata>();
        var modifiedDocumentsList = new List<DockingMetadata>();

        if (allDocuments is not null)
        {
            foreach (var doc in allDocuments)
            {
                // Skip documents without a valid view
                if (doc.ViewHolder?.View is null) continue;

                allDocumentsList.Add(doc);

                if (doc.ViewHolder.View.ObjectSpace is not null && doc.ViewHolder.View.ObjectSpace.IsModified)
                {
                    modifiedDocumentsList.Add(doc);
                }
            }
        }

        AllDocuments = allDocumentsList;
        ModifiedDocuments = modifiedDocumentsList;
    }
}
