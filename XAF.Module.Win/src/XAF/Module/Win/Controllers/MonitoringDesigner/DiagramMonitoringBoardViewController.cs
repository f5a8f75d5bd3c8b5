/*
 * Drives editing on a diagram list view of ProcessingNode objects that belongs to a monitoring
 * board. It places newly created nodes on the board, offers actions that attach a new input or
 * output node to the single selected node, and adds or removes a SQL reader's outputs by comparing
 * them with the result of running its query. Activation hooks the frame's NewObjectViewController
 * and the view's object space. Creating the view controls gates actions and editing on the diagram
 * editor having a MonitoringBoard and not being read-only. Each availability update rebuilds both
 * attach menus from the selected object's type and re-evaluates the SQL action.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Layout;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.SystemModule;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.Dialogs;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Diagnostics;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.BOMES.Persistent.UserInterface.Diagrams;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;
using VELTETOR.Utils.Exceptions;
using VELTETOR.Utils.Threading;
using DevExpress.Diagram.Core;
using DevExpress.ExpressApp.Actions;
using DevExpress.Utils;
using DevExpress.XtraDiagram;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using XAF.Module.Win.MonitoringDesigner;
using XAF.Module.Win.MonitoringDesigner.DiagramItems;

namespace XAF.Module.Win.Controllers.MonitoringDesigner;

public class DiagramMonitoringBoardViewController : BaseDiagramViewController
{
    /// <summary>
    /// Interpolates to "ProcessingNode_ListView_Diagram_Board", the only view this controller
    /// targets through the constructor.
    /// </summary>
    public const string VIEW_ID = $"{nameof(ProcessingNode)}_ListView_Diagram_Board";

    /// <summary>
    /// Kept so OnDeactivated can unsubscribe from the same instance it subscribed to; it can be
    /// null when the frame has no such controller.
    /// </summary>
    private NewObjectViewController? newObjectViewController;

    public DiagramMonitoringBoardViewController()
        : base()
    {
        TargetViewId = VIEW_ID;
    }

    protected override void OnActivated()
    {
        base.OnActivated();

        // Fetched on every activation, but its events are only subscribed when the view is a list
        // view.
        newObjectViewController = Frame.GetController<NewObjectViewController>();

        if (IsListView(out _))
        {
            if (newObjectViewController is not null)
            {
                newObjectViewController.ObjectCreated += NewObjectViewController_ObjectCreated;
                newObjectViewController.ObjectCreating += NewObjectViewController_ObjectCreating;
            }

            // Lets the diagram selection be captured when a nested object space opens and restored
            // when it is disposed.
            ObjectSpace.NestedObjectSpaceCreated += ObjectSpace_NestedObjectSpaceCreated;
        }
    }

    protected override void OnViewControlsCreated()
    {
        base.OnViewControlsCreated();

        DiagramListPropertyEditor? dleditor = this.GetDiagramEditor();
        if (dleditor is not null)
        {
            // Each Active or Enabled key below is an independent condition. An action stays active
            // only while every key it carries is true, so the board check and the permission check
            // combine without overwriting each other.
            string baseNotForParent = "This view must have MonitoringBoard";
            AttachProcessingNodeInputAction.Active[baseNotForParent] = dleditor.MonitoringBoard is MonitoringBoard;
            AttachProcessingNodeOutputAction.Active[baseNotForParent] = dleditor.MonitoringBoard is MonitoringBoard;
            AddConnectorAction.Active[baseNotForParent] = dleditor.MonitoringBoard is MonitoringBoard;
            GenerateOutputsFromSqlReaderQueryAction.Active[baseNotForParent] = dleditor.MonitoringBoard is MonitoringBoard;

            // Read-only editors block new, edit and delete on the view and deactivate every
            // board-editing action under one shared key.
            string requiredPersmission = "You don't have required permissions";
            View.AllowDelete[requiredPersmission] = !dleditor.ReadOnly;
            View.AllowNew[requiredPersmission] = !dleditor.ReadOnly;
            View.AllowEdit[requiredPersmission] = !dleditor.ReadOnly;

            AttachProcessingNodeInputAction.Active[requiredPersmission] = !dleditor.ReadOnly;
            AttachProcessingNodeOutputAction.Active[requiredPersmission] = !dleditor.ReadOnly;
            AddConnectorAction.Active[requiredPersmission] = !dleditor.ReadOnly;
            GenerateOutputsFromSqlReaderQueryAction.Active[requiredPersmission] = !dleditor.ReadOnly;

            // The layout action belongs to another controller on the same frame, so it is gated
            // here only when that controller and its action exist.
            var dctrl = Frame.GetController<DiagramViewController>();
            if (dctrl?.LayoutBoardAction is not null)
            {
                dctrl.LayoutBoardAction.Active[requiredPersmission] = !dleditor.ReadOnly;
            }

            // When the editor is read-only, the save and cancel handling of
            // WinModificationsController is also switched off. Nothing in this method sets it back
            // to active.
            if (dleditor.ReadOnly)
            {
                var modificationsController = Frame.GetController<WinModificationsController>();
                if (modificationsController is not null)
                {
                    modificationsController.Active[requiredPersmission] = false;
                }
            }
        }
    }

    /// <summary>
    /// Remembers which persistent diagram items were selected when a nested object space is
    /// created, and adds them back to the selection once that space is disposed.
    /// </summary>
    private void ObjectSpace_NestedObjectSpaceCreated(object? sender, NestedObjectSpaceArgs e)
    {
        if (e.NestedObjectSpace is not null)
        {
            // Stores Guids rather than items, so each item is looked up again by Guid after the
            // nested space is gone.
            var selectedNodes = new HashSet<Guid>();
            selectedNodes.AddRange(
                 this.GetDiagramControl().SelectedItems
                                .OfType<IPersistentDiagramItem>()
                                .Select(x => x.Guid));
            e.NestedObjectSpace.Disposed += onNestedObjectSpaceDisposed;

            void onNestedObjectSpaceDisposed(object? sender, EventArgs e)
            {
                IElrivioNestedObjectSpace nestedObjectSpace = (IElrivioNestedObjectSpace)sender!;
                // The handler removes itself first, so each nested space restores the selection at
                // most once.
                nestedObjectSpace.Disposed -= onNestedObjectSpaceDisposed;

                foreach (Guid guid in selectedNodes)
                {
                    // AddToSelection keeps whatever is already selected at that moment and adds
                    // the remembered items to it.
                    this.GetDiagramControl().SelectItem(guid, false, ModifySelectionMode.AddToSelection);
                }
            }
        }
    }

    /// <summary>
    /// Unsubscribes the handlers added in OnActivated before calling the base class. ObjectSpace is
    /// checked because it may already be null during teardown.
    /// </summary>
    protected override void OnDeactivated()
    {
        if (newObjectViewController is not null)
        {
            newObjectViewController.ObjectCreated -= NewObjectViewController_ObjectCreated;
            newObjectViewController.ObjectCreating -= NewObjectViewController_ObjectCreating;
        }

        if (ObjectSpace is not null)
        {
            ObjectSpace.NestedObjectSpaceCreated -= ObjectSpace_NestedObjectSpaceCreated;
        }

        base.OnDeactivated();
    }

    /// <summary>
    /// Suppresses the detail view for new objects, so a created node goes straight onto the diagram
    /// through the ObjectCreated handler.
    /// </summary>
    private void NewObjectViewController_ObjectCreating(object sender, ObjectCreatingEventArgs e)
    {
        e.ShowDetailView = false;
    }

    /// <summary>
    /// Point in diagram-control coordinates at which a newly created node should be placed. When it
    /// is null, the new node is selected instead of being positioned.
    /// </summary>
    public Point? ContextMenuLocation { get; set; }

    /// <summary>
    /// Links a new ProcessingNode to the editor's board and the board's default resource, then
    /// commits it in its own unit of work. Afterwards it brings the node into the list view's
    /// object space so the diagram shows it.
    /// </summary>
    private void NewObjectViewController_ObjectCreated(object sender, DevExpress.ExpressApp.SystemModule.ObjectCreatedEventArgs e)
    {
        if (e.CreatedObject is ProcessingNode newProcessingNode)
        {
            DiagramListPropertyEditor editor = this.GetDiagramEditor();
            // The board comes from the editor's object space, so it is re-fetched into the object
            // space that holds the new node before the two are linked.
            newProcessingNode.MonitoringBoard = e.ObjectSpace.GetObject(editor.MonitoringBoard);
            if (newProcessingNode.MonitoringBoard is MonitoringBoard monitoringBoard)
            {
                newProcessingNode.Resource = monitoringBoard.DefaultResource;
            }
            // Commits before the list view fetches the node, so the list view's object space can
            // load it as a saved object.
            newProcessingNode.ElrivioUnitOfWork.ObjectSpace.CommitChanges();

            if (IsListView(out ListView? lv))
            {
                newProcessingNode = lv.ObjectSpace.GetObject(newProcessingNode);
                lv.CollectionSource.Add(newProcessingNode);
            }

            // Example: with ContextMenuLocation (120, 80), the item is moved to the document point
            // that PointToDocument returns for (120, 80). With no location, the item is added to
            // the current selection and nothing is moved.
            if (ContextMenuLocation is null)
            {
                editor.DiagramControl.SelectItem(newProcessingNode, true, ModifySelectionMode.AddToSelection);
            }
            else
            {
                var item = editor.DiagramControl.GetItemByProcessingNode(newProcessingNode);
                item.Position = editor.DiagramControl.PointToDocument(new DevExpress.Utils.PointFloat(ContextMenuLocation.Value.X, ContextMenuLocation.Value.Y));
            }
        }
    }

    /// <summary>
    /// Runs the base checks, then rebuilds both attach menus and sets the three Enabled keys of the
    /// SQL action from the current selection.
    /// </summary>
    protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
    {
        base.UpdateActionAvailability(changeInvoker);

        IDiagramPersistentObject[] currentObjects = GetSelectedObjects<IDiagramPersistentObject>().ToArray();
        UpdateAttachProcessingNodeInputActionItems(currentObjects);
        UpdateAttachProcessingNodeOutputActionItems(currentObjects);

        string availableOnlyForSqlReader = "Available only for SQL reader";
        string readerDoesNotHaveSqlCommand = "Reader does not have a SQL command";
        string readerDoesNotHaveSqlDataSource = "Reader does not have a SQL data source";

        // With exactly one SqlReader selected, the action is enabled only when the reader has a
        // non-blank SqlCommand and a data source that is neither null nor deleted.
        if (currentObjects.Length == 1 && currentObjects[0] is SqlReader coSqlReader)
        {
            GenerateOutputsFromSqlReaderQueryAction.Enabled[availableOnlyForSqlReader] = true;
            GenerateOutputsFromSqlReaderQueryAction.Enabled[readerDoesNotHaveSqlCommand] = !string.IsNullOrWhiteSpace(coSqlReader.SqlCommand);
            GenerateOutputsFromSqlReaderQueryAction.Enabled[readerDoesNotHaveSqlDataSource] = !coSqlReader.SqlDataSource.IsNullOrDeleted();
        }
        else
        {
            // With exactly one selected object that is not a SqlReader, this key disables the
            // action. With zero or several selected objects it stays true, and the other two keys
            // are reset so they don't carry over from an earlier reader.
            GenerateOutputsFromSqlReaderQueryAction.Enabled[availableOnlyForSqlReader] = currentObjects.Length != 1;
            GenerateOutputsFromSqlReaderQueryAction.Enabled[readerDoesNotHaveSqlCommand] = true;
            GenerateOutputsFromSqlReaderQueryAction.Enabled[readerDoesNotHaveSqlDataSource] = true;
        }
    }

    #region Actions
    public ElrivioSingleChoiceAction AttachProcessingNodeInputAction { get; private set; } = null!;

    public ElrivioSingleChoiceAction AttachProcessingNodeOutputAction { get; private set; } = null!;

    public ElrivioSimpleAction AddConnectorAction { get; private set; } = null!;

    public ElrivioPopupWindowAction GenerateOutputsFromSqlReaderQueryAction { get; private set; } = null!;

    /// <summary>
    /// Builds the four actions once through the factory. The properties are non-null from here on,
    /// which the null! initialisers above rely on.
    /// </summary>
    protected override void CreateActionsCore(XafActionFactory factory)
    {
        base.CreateActionsCore(factory);

        AttachProcessingNodeInputAction = CreateAttachProcessingNodeInputAction(factory);
        AttachProcessingNodeOutputAction = CreateAttachProcessingNodeOutputAction(factory);

        AddConnectorAction = CreateAddConnectorAction(factory);
        AddConnectorAction.Active["NOT IMPLEMENTED"] = false;

        GenerateOutputsFromSqlReaderQueryAction = CreateGenerateOutputsFromSqlReaderQueryAction(factory);
    }

    private ElrivioSimpleAction CreateAddConnectorAction(XafActionFactory factory)
    {
        return factory.CreateSimpleAction(
            nameof(AddConnectorAction),
            SecurityMode.AccessAllowedTo)
            .SetCategory("Edit")
            .WithoutSavedObjectSpaceCriteria()
            .OnExecute(AddConnectorActionOnExecute)
            .Build();
    }

    private void AddConnectorActionOnExecute(SimpleExecuteContext context)
    {
        MonitoringDiagramControl diagramControl = this.GetDiagramControl();

        diagramControl.OptionsBehavior.ActiveTool = new ProcessingNodeConnectorTool(diagram => new ProcessingFlowConnector(null, diagramControl));
    }

    /// <summary>
    /// Single-choice action whose items are node types. It needs exactly one selected object, and
    /// the chosen item's data is the Type to create.
    /// </summary>
    private ElrivioSingleChoiceAction CreateAttachProcessingNodeInputAction(XafActionFactory factory)
    {
        return factory.CreateSingleChoiceAction(
             nameof(AttachProcessingNodeInputAction),
            SecurityMode.AccessAllowedTo)
            .SetCategory("Edit")
            .WithoutSavedObjectSpaceCriteria()
            .SetItemType(SingleChoiceActionItemType.ItemIsOperation)
            .ShowItemsOnClick()
            .SetSelectionDependency(SelectionDependencyType.RequireSingleObject)
            .SetEmptyItemsBehavior(EmptyItemsBehavior.Deactivate)
            .OnExecute(AttachProcessingNodeInputActionOnExecute)
            .Build();
    }

    private ElrivioSingleChoiceAction CreateAttachProcessingNodeOutputAction(XafActionFactory factory)
    {
        return factory.CreateSingleChoiceAction(
            nameof(AttachProcessingNodeOutputAction),
            SecurityMode.AccessAllowedTo)
            .SetCategory("Edit")
            .WithoutSavedObjectSpaceCriteria()
            .SetItemType(SingleChoiceActionItemType.ItemIsOperation)
            .ShowItemsOnClick()
            .SetSelectionDependency(SelectionDependencyType.RequireSingleObject)
            .SetEmptyItemsBehavior(EmptyItemsBehavior.Deactivate)
            .OnExecute(AttachProcessingNodeOutputActionOnExecute)
            .Build();
    }

    /// <summary>
    /// Rebuilds the input menu between BeginUpdate and EndUpdate, so the action sees one change
    /// however many items are cleared and added.
    /// </summary>
    private void UpdateAttachProcessingNodeInputActionItems(IDiagramPersistentObject[] selection)
    {
        try
        {
            AttachProcessingNodeInputAction.BeginUpdate();

            AttachProcessingNodeInputAction.ClearItems();
            // Keeps the item list non-empty, because under EmptyItemsBehavior.Deactivate an empty
            // list would hide the action instead of leaving it disabled.
            AttachProcessingNodeInputAction.AddItem("dummy item for xaf, action is disabled (to not show 'emptyItems' message)");

            string noPossibleInputs = "There are no possible inputs for the selected record";
            // Clears the previous selection's disabling reason, so the action starts enabled
            // unless this selection sets it again.
            AttachProcessingNodeInputAction.Enabled.RemoveItem(noPossibleInputs);

            if (selection.Length == 1)
            {
                // ProcessingFlow connectors never get inputs. For other objects, the possible
                // input types of both pull and push kinds come from the selected object's runtime
                // type.
                Type[] possibleInputs = selection[0] is ProcessingFlow
                        ? Array.Empty<Type>()
                        : ProcessingNodeSetup.GetPossibleInputs(selection[0].GetType(), pull: true, push: true).ToArray();

                if (possibleInputs.Length == 0)
                {
                    AttachProcessingNodeInputAction.Enabled[noPossibleInputs] = false;
                    return;
                }

                // Real items replace the placeholder only when at least one input type exists.
                // SignalForwarder is skipped, so if it were the only possible type the menu would
                // end up empty.
                AttachProcessingNodeInputAction.ClearItems();

                foreach (Type item in possibleInputs.OrderBy(x => x.Name))
                {
                    if (item == typeof(SignalForwarder))
                        continue;

                    // Each item has the type's full name as its id, a translated caption, an image
                    // named "BO_" plus the type name, and the Type itself as data for the execute
                    // handler.
                    string caption = XpoCache.FindTranslation(item);
                    string imagePath = $"BO_{item.Name}";
                    AttachProcessingNodeInputAction.AddItem(item.FullName, caption, item, imageName: imagePath);
                }
            }
        }
        finally
        {
            AttachProcessingNodeInputAction.EndUpdate();
        }
    }

    /// <summary>
    /// Mirrors the input-menu update with GetPossibleOutputs and the same placeholder,
    /// SignalForwarder exclusion and ordering by type name.
    /// </summary>
    private void UpdateAttachProcessingNodeOutputActionItems(IDiagramPersistentObject[] selection)
    {
        try
        {
            AttachProcessingNodeOutputAction.BeginUpdate();

            AttachProcessingNodeOutputAction.ClearItems();
            AttachProcessingNodeOutputAction.AddItem("dummy item for xaf, action is disabled (to not show 'emptyItems' message)");

            string noPossibleInputs = "There are no possible outputs for the selected record";
            AttachProcessingNodeOutputAction.Enabled.RemoveItem(noPossibleInputs);

            if (selection.Length == 1)
            {
                // ProcessingFlow connectors never get outputs.
                Type[] possibleOutputs = selection[0] is ProcessingFlow
                    ? Array.Empty<Type>()
                    : ProcessingNodeSetup.GetPossibleOutputs(selection[0].GetType()).ToArray();

                if (possibleOutputs.Length == 0)
                {
                    AttachProcessingNodeOutputAction.Enabled[noPossibleInputs] = false;
                    return;
                }

                AttachProcessingNodeOutputAction.ClearItems();

                foreach (Type item in possibleOutputs.OrderBy(x => x.Name))
                {
                    if (item == typeof(SignalForwarder))
                        continue;

                    string caption = XpoCache.FindTranslation(item);
                    string imagePath = $"BO_{item.Name}";
                    AttachProcessingNodeOutputAction.AddItem(item.FullName, caption, item, imageName: imagePath);
                }
            }
        }
        finally
        {
            AttachProcessingNodeOutputAction.EndUpdate();
        }
    }

    /// <summary>
    /// Creates the chosen node type as an input of the current ProcessingNode. Nothing happens when
    /// the item data is not a Type or the current object is not a ProcessingNode.
    /// </summary>
    private void AttachProcessingNodeInputActionOnExecute(SingleChoiceExecuteContext obj)
    {
        if (obj.GetSelectedItemData() is Type newProcessingNodeType)
        {
            ProcessingNode? currentNode = GetCurrentObject<ProcessingNode>();
            if (currentNode is not null)
            {
                AttachNewProcessingNode(obj, currentNode, ProcessingFlowDirection.People2Conveyor, newProcessingNodeType);
            }
        }
    }

    /// <summary>
    /// Same as the input handler, but attaches with the Conveyor2People direction.
    /// </summary>
    private void AttachProcessingNodeOutputActionOnExecute(SingleChoiceExecuteContext obj)
    {
        if (obj.GetSelectedItemData() is Type newProcessingNodeType)
        {
            ProcessingNode? currentNode = GetCurrentObject<ProcessingNode>();
            if (currentNode is not null)
            {
                AttachNewProcessingNode(obj, currentNode, ProcessingFlowDirection.Conveyor2People, newProcessingNodeType);
            }
        }
    }

    /// <summary>
    /// Creates the new node and its flow in a nested object space and commits them at once. When
    /// the commit finishes, the node is shown and selected in the list view.
    /// </summary>
    private void AttachNewProcessingNode(SingleChoiceExecuteContext context, ProcessingNode node, ProcessingFlowDirection direction, Type newProcessingNodeType)
    {
        // A nested space keeps the new node apart from the view's object space until the commit
        // pushes it to the parent.
        IElrivioNestedObjectSpace nestedObjectSpace = ObjectSpace.CreateNestedObjectSpace();
        DevExpress.Xpo.Metadata.XPClassInfo ci = nestedObjectSpace.ElrivioSession.GetClassInfo(newProcessingNodeType);
        // The current node is re-fetched into the nested space so that the new node and the flow
        // linking them live in one space. The flow returned through the out parameter is not used.
        ProcessingNode newProcessingNode = nestedObjectSpace.GetObject(node).AttachNewProcessingNode(
                                 ci.ClassType,
                                 direction,
                                 out IProcessingFlow _);

        newProcessingNode.GetProcessingNodeDetail(); //to initialize outputtags

        DiagramListPropertyEditor editor = this.GetDiagramEditor();

        // Both handlers are subscribed before CommitChanges, so the Committed handler runs for
        // this very commit.
        nestedObjectSpace.Committed += onNestedObjectSpaceCommitted;
        nestedObjectSpace.Disposed += onNestedObjectSpaceDisposed;

        nestedObjectSpace.CommitChanges();

        void onNestedObjectSpaceCommitted(object? sender, EventArgs e)
        {
            ((IObjectSpace)sender!).Committed -= onNestedObjectSpaceCommitted;

            // The node is moved from the nested space into the list view's object space, added to
            // the collection source, and then replaces the current diagram selection.
            if (IsListView(out ListView? lv))
            {
                newProcessingNode = lv!.ObjectSpace.GetObject(newProcessingNode);
                lv.CollectionSource.Add(newProcessingNode);
                editor.DiagramControl.SelectItem(newProcessingNode, true, ModifySelectionMode.ReplaceSelection);
            }
        }

        // Removes both handlers when the nested space is disposed, covering the case where
        // Committed never fired.
        void onNestedObjectSpaceDisposed(object? sender, EventArgs e)
        {
            IElrivioObjectSpace nestedObjectSpace = (IElrivioObjectSpace)sender!;
            nestedObjectSpace.Committed -= onNestedObjectSpaceCommitted;
            nestedObjectSpace.Disposed -= onNestedObjectSpaceDisposed;
        }
    }
    #endregion

    #region GenerateOutputsFromSqlQueryAction
    /// <summary>
    /// Popup action on a single selected SqlReader. Opening the popup runs the reader's query and
    /// lists proposed output changes; confirming applies the rows the user ticked.
    /// </summary>
    private ElrivioPopupWindowAction CreateGenerateOutputsFromSqlReaderQueryAction(XafActionFactory factory)
    {
        return factory.CreatePopupWindowAction(
            nameof(GenerateOutputsFromSqlReaderQueryAction),
            SecurityMode.None)
            .SetCategory("Edit")
            .SetCaption("Generate outputs by SQL Query")
            .SetImageName($"BO_{nameof(SignalStorage)}")
            .WithoutSavedObjectSpaceCriteria()
            .SetSelectionDependency(SelectionDependencyType.RequireSingleObject)
            .OnCreatePopupWindow(CreateGenerateOutputsFromSqlReaderQueryActionOnPopupWindow)
            .OnExecute(CreateGenerateOutputsFromSqlReaderQueryActionOnExecute)
            .Build();
    }

    private void CreateGenerateOutputsFromSqlReaderQueryActionOnPopupWindow(PopupWindowCreateContext context)
    {
        // The reader is loaded in the popup's object space, so the rows shown there and the reader
        // share a session.
        SqlReader reader = GetCurrentObject<SqlReader>(context.ObjectSpace);

        // Runs the asynchronous read and blocks on it, because the popup's list must be built
        // before the window opens.
        ISynchronousTask<Dictionary<OutputKey, List<ISignalValue>>> task = TaskUtils.ToSynchronousTask(
            () => reader.ReadDataAsync(new NodeExecutionContext(new BoardDiagnosticsDummy(), null), null, default));

        Dictionary<OutputKey, List<ISignalValue>> exQueryData = null!;

        try
        {
            exQueryData = task.WaitForValue();
        }
        catch (Exception ex)
        {
            // Any query failure becomes a user-facing validation error that carries the original
            // message, and no popup is shown.
            throw ModelValidationException.User("Error while executing SQL query!" + Environment.NewLine + Environment.NewLine + ex.Message);
        }

        // Rows go both into the collection source the list view displays and into a plain list
        // kept for the execute handler.
        CollectionSource cs = new(context.ObjectSpace, typeof(GenerateOutputsRow));
        List<GenerateOutputsRow> rows = new();
        HashSet<OutputKey> handledKeys = new();
        // Compares existing outputs with the query's keys. Example: outputs whose target nodes
        // have codes A and B, and a query returning B and C, yield a remove row for A and an add
        // row for C, while B gets no row.
        foreach (ProcessingFlowOutput output in reader.GetOutputs())
        {
            // An output whose flow has no target node, or whose node has a blank Code, can't be
            // matched with any key, so it is always proposed for removal and labelled with the
            // node's text or "Empty Node".
            if (output.ProcessingFlow?.ProcessingFlowInput?.InputToNode is null || string.IsNullOrWhiteSpace(output.ProcessingFlow.ProcessingFlowInput.InputToNode.Code))
            {
                GenerateOutputsRow row = new(context.ObjectSpace.ElrivioSession.Session, GenerateOutputsRowAction.RemoveExistingOutput, output.ProcessingFlow?.ProcessingFlowInput?.InputToNode?.ToString() ?? "Empty Node", output.ProcessingFlow?.ProcessingFlowInput?.InputToNode);
                cs.Add(row);
                rows.Add(row);
                continue;
            }

            OutputKey outputKey = new(output.ProcessingFlow.ProcessingFlowInput.InputToNode.Code!);
            if (!exQueryData.ContainsKey(outputKey))
            {
                GenerateOutputsRow existingRow = new(context.ObjectSpace.ElrivioSession.Session, GenerateOutputsRowAction.RemoveExistingOutput, outputKey.Key, output.ProcessingFlow.ProcessingFlowInput.InputToNode);
                cs.Add(existingRow);
                rows.Add(existingRow);
            }
            // Only matchable outputs are recorded as handled, so the query loop below never
            // proposes a duplicate for a code that already exists.
            handledKeys.Add(outputKey);
        }

        // HashSet.Add returns false for keys that are already handled, so only keys without an
        // existing output become add rows.
        foreach (OutputKey addedOutputKey in exQueryData.Keys)
        {
            if (handledKeys.Add(addedOutputKey))
            {
                GenerateOutputsRow row = new(context.ObjectSpace.ElrivioSession.Session, GenerateOutputsRowAction.AddNewOutput, addedOutputKey.Key);
                cs.Add(row);
                rows.Add(row);
            }
        }

        // The list view is a root view shown in the popup template. The rows and the reader are
        // attached as metadata, so the execute handler can read them back under the same keys.
        context.Args.Context = TemplateContext.PopupWindow;
        context.ObjectToShow = Application.CreateListView("GenerateOutputsRow_ListView", cs, isRoot: true);
        context.SetMetadataValue("ListViewRows", rows);
        context.SetMetadataValue("SqlReader", reader);
    }

    /// <summary>
    /// Applies only the rows the user marked for execution. If either metadata value is missing,
    /// nothing is changed.
    /// </summary>
    private void CreateGenerateOutputsFromSqlReaderQueryActionOnExecute(PopupWindowExecuteContext context)
    {
        if (context.TryGetMetadataValue("ListViewRows", out List<GenerateOutputsRow> rows) &&
            context.TryGetMetadataValue("SqlReader", out SqlReader reader))
        {
            // New outputs are placed in steps from the reader's own position. Example: a reader at
            // (100, 200) gets its first new output at (150, 230) and its second at (200, 260).
            float x = reader.ProcessingNodeInfo.PositionX;
            float y = reader.ProcessingNodeInfo.PositionY;
            foreach (GenerateOutputsRow row in rows.Where(x => x.Execute))
            {
                if (row.Action == GenerateOutputsRowAction.RemoveExistingOutput)
                {
                    // Removal deletes the target node; a row without a node is skipped.
                    row.ProcessingNode?.Delete();
                }
                else if (row.Action == GenerateOutputsRowAction.AddNewOutput)
                {
                    // Attached as an existing node: attaching a new storage would already link it to a metric of its own generated code.
                    SignalStorage newOutput = new(reader.Session);
                    // The new storage is created in the reader's session and linked as an output,
                    // then given a metric for the query key with the reader's resource and
                    // measurement unit.
                    reader.AttachExistingProcessingNode(newOutput, ProcessingFlowDirection.Output, out _);
                    newOutput.EnsureMetric(row.Output, reader.Resource, reader.MeasurementUnit);
                    x += 50;
                    y += 30;
                    newOutput.ProcessingNodeInfo.PositionX = x;
                    newOutput.ProcessingNodeInfo.PositionY = y;
                }
            }
        }
    }
    #endregion
}
