/*
 * Adds an "Add New Files" action to views of IDocumentsSupported objects. It lets the user pick
 * files and creates document entities attached to the selected records. The action is built in
 * CreateActionsCore and activated by Write permission in OnActivated. UpdateActionAvailability
 * keeps it enabled only while two keyed conditions both hold: fewer than 30 records are selected,
 * and at least one is selected. Execution works in a nested object space, commits it, and then
 * commits the parent only if the parent had no pending edits beforehand.
 */
using System.Linq;

using DevExpress.ExpressApp;

using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Code.DMS;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

public class IDocumentsSupportedViewController : ElrivioWinViewController
{
    /// <summary>
    /// The action is disabled once the selection reaches this count, so at most 29 records can get
    /// files at once.
    /// </summary>
    public const int AddNewFilesOnDocumentsSupportedObjectAction_SelectedObjects_Limit
        = 30;

    /// <summary>
    /// The formatted text is the key of an Enabled item, so it must stay the same between calls for
    /// the item to be replaced rather than added again.
    /// </summary>
    internal static string AddNewFilesOnDocumentsSupportedObjectAction_SelectedObjects_LimitOverflowReason
        => string.Format(LocalizationResource.Reason_AddNewFilesOnDocumentsSupportedObject_SelectedObjectsExceededLimit,
            AddNewFilesOnDocumentsSupportedObjectAction_SelectedObjects_Limit);

    internal static string AddNewFilesOnDocumentsSupportedObjectAction_SelectedObjects_SelectAtLeastOneRecord
        => LocalizationResource.Reason_AddNewFilesOnDocumentsSupportedObject_SelectAtLeastOneRecord;

    /// <summary>
    /// 'AddNewFilesOnDocumentsSupportedObjectAction' opens a system file upload dialog,
    /// and create new associated Documents entities for each of the uploaded files.
    /// </summary>
    public ElrivioSimpleAction AddNewFilesOnDocumentsSupportedObjectAction { get; private set; }

    public IDocumentsSupportedViewController()
        : base()
    {
        TargetObjectType = typeof(IDocumentsSupported);
    }

    protected override void CreateActionsCore(XafActionFactory factory)
    {
        base.CreateActionsCore(factory);

        AddNewFilesOnDocumentsSupportedObjectAction = factory.CreateSimpleAction(nameof(AddNewFilesOnDocumentsSupportedObjectAction))
            .SetCaption("Add New Files")
            .SetCategory("Document")
            .SetNesting(DevExpress.ExpressApp.Nesting.Root)
            .SetMultipleSelectionDependency()
            .WithoutSavedObjectSpaceCriteria()
            .WithoutWaitForm()
            .OnExecute(AddNewFilesOnDocumentsSupportedObjectActionOnExecute)
            .Build();
    }

    protected override void OnActivated()
    {
        base.OnActivated();

        // The action stays inactive unless the user may write to the view's object type.
        AddNewFilesOnDocumentsSupportedObjectAction.SetActiveBySecurity(ObjectSpace, TypeInfo.Type, "Write", View);
    }

    protected override void OnViewControlsCreated()
    {
        base.OnViewControlsCreated();
    }

    protected override void OnDeactivated()
    {
        base.OnDeactivated();
    }

    private void AddNewFilesOnDocumentsSupportedObjectActionOnExecute(SimpleExecuteContext context)
    {
        // This is captured before any nested work. If the parent already had unsaved edits, the
        // new documents stay pending with them and are not saved automatically.
        var changesIsApplied = !ObjectSpace.IsModified;

        using (var nestedObjectSpace = ObjectSpace.CreateNestedObjectSpace())
        {
            // Selected objects are loaded in the nested space so the created documents refer to
            // objects from that same space.
            var selectedObjects = GetSelectedObjects<IDocumentsSupported>(nestedObjectSpace).ToArray();

            var fileNames = DocumentUtils.OpenMultiSelectFileDialog();
            DmsXafHelperWin.CreateDocuments(fileNames, Application, nestedObjectSpace, selectedObjects);

            // Committing the nested space moves its changes into the parent ObjectSpace, not to
            // the database.
            nestedObjectSpace.CommitChanges();
        }

        if (changesIsApplied)
            ObjectSpace.CommitChanges();

        View.Refresh();
    }

    protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
    {
        base.UpdateActionAvailability(changeInvoker);

        var selectedObjectCount = GetSelectedObjects<IDocumentsSupported>().Count();

        // For example, 30 selected records disable the action and 29 enable it.
        if (selectedObjectCount >= AddNewFilesOnDocumentsSupportedObjectAction_SelectedObjects_Limit)
            AddNewFilesOnDocumentsSupportedObjectAction.Enabled.SetItemValue(AddNewFilesOnDocumentsSupportedObjectAction_SelectedObjects_LimitOverflowReason, false);
        else
            AddNewFilesOnDocumentsSupportedObjectAction.Enabled.SetItemValue(AddNewFilesOnDocumentsSupportedObjectAction_SelectedObjects_LimitOverflowReason, true);

        // Enabled is true only when every keyed item is true. With no selection, this item turns
        // the action off even though the limit item is on.
        if (selectedObjectCount > 0)
            AddNewFilesOnDocumentsSupportedObjectAction.Enabled.SetItemValue(AddNewFilesOnDocumentsSupportedObjectAction_SelectedObjects_SelectAtLeastOneRecord, true);
        else
            AddNewFilesOnDocumentsSupportedObjectAction.Enabled.SetItemValue(AddNewFilesOnDocumentsSupportedObjectAction_SelectedObjects_SelectAtLeastOneRecord, false);
    }
}
