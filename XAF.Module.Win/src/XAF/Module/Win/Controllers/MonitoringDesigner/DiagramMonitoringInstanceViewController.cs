/*
 * Turns the instance diagram list view into a read-only monitor and adds an action that asks the
 * monitoring service over MQTT to execute the selected node. Once the diagram editor is
 * initialized, activation locks the editor and blocks new, edit and delete. It also makes any view
 * opened from the diagram non-editable and switches off WinModificationsController. OnDeactivated
 * undoes the event subscription and the controller switch under the same keys. Availability of the
 * execute action is recomputed from the current selection, and executing it enqueues one request
 * message for each selected executable node.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win.SystemModule;
using VELTETOR.BOMES;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.UserInterface.Diagrams;
using MQTTnet;
using System.Linq;
using XAF.Module.ELRIVIO;
using XAF.Module.Win.MonitoringDesigner;

namespace XAF.Module.Win.Controllers.MonitoringDesigner
{
    public class DiagramMonitoringInstanceViewController : BaseDiagramViewController
    {
        /// <summary>
        /// Only the view with this id activates this controller; DiagramViewController also lists
        /// this id among its targets.
        /// </summary>
        public const string VIEW_ID = "ProcessingNode_ListView_Diagram_Instance";
        public DiagramMonitoringInstanceViewController()
        {
            TargetViewId = VIEW_ID;
        }

        protected override void OnActivatedWithInitializedEditor(ListView listView, DiagramListPropertyEditor editor)
        {
            base.OnActivatedWithInitializedEditor(listView, editor);

            // Locking the editor alone would still leave the view's own new, edit and delete
            // commands available, so all three are denied under one shared reason key.
            editor.SetReadOnly(true);
            const string reason = "Diagram can not be changed in read-only mode";
            View.AllowDelete[reason] = false;
            View.AllowNew[reason]    = false;
            View.AllowEdit[reason]   = false;

            // Views that open from the diagram's current object get edit denied in the handler
            // below, so a node opened from here cannot be changed either.
            if (ListViewProcessCurrentObjectController is not null)
                ListViewProcessCurrentObjectController.CustomizeShowViewParameters +=
                    ListViewProcessCurrentObjectController_ReadOnlyCustomizeShowViewParameters;

            // The key must match the one in OnDeactivated, or the modifications controller would
            // stay inactive for later views in this frame.
            if (Frame.GetController<WinModificationsController>() is { } boardModificationsController)
                boardModificationsController.Active["BoardInstance is editable"] = false;
        }

        protected override void OnDeactivated()
        {
            if (ListViewProcessCurrentObjectController is not null)
                ListViewProcessCurrentObjectController.CustomizeShowViewParameters -=
                    ListViewProcessCurrentObjectController_ReadOnlyCustomizeShowViewParameters;

            if (Frame.GetController<WinModificationsController>() is { } boardModificationsController)
                boardModificationsController.Active["BoardInstance is editable"] = true;

            base.OnDeactivated();
        }

        protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
        {
            base.UpdateActionAvailability(changeInvoker);

            var selected = GetSelectedObjects<IDiagramPersistentObject>().ToArray();
            // Both flags start true, so a selection of zero or several objects adds no disabling
            // reason here; the action's single-object selection dependency governs that case.
            var isNodeWithMq = true;
            var isBoardStartetd = true;
            if (selected.Length == 1)
            {
                isBoardStartetd = false;
                // With exactly one selected object, the board flag turns true only when the node
                // is a ProcessingNode on a MonitoringBoardInstance whose status is Started.
                isNodeWithMq    = selected[0] is ExecutableNode;
                if (selected[0] is ProcessingNode { MonitoringBoard: MonitoringBoardInstance monitoring })
                {
                    if (monitoring.MonitoringBoardInstanceInfo.MonitoringBoardStatus == MonitoringBoardStatus.Started)
                    {
                        isBoardStartetd = true;
                    }
                }
            }

            // Each reason key is evaluated separately, and the action is enabled only while both
            // are true.
            ExecuteNodeAction.Enabled["Selected node is not executable"] = isNodeWithMq;
            ExecuteNodeAction.Enabled["Board is not started."]           = isBoardStartetd;
        }

        private void ListViewProcessCurrentObjectController_ReadOnlyCustomizeShowViewParameters(
            object sender,
            CustomizeShowViewParametersEventArgs e)
        {
            if (e.ShowViewParameters is not null && e.ShowViewParameters.CreatedView is not null)
                e.ShowViewParameters.CreatedView.AllowEdit["Opened from the read-only diagram"] = false;
        }

        public ElrivioSimpleAction ExecuteNodeAction { get; private set; }

        protected override void CreateActionsCore(XafActionFactory factory)
        {
            base.CreateActionsCore(factory);
            ExecuteNodeAction = CreateExecuteNodeAction(factory);
        }

        /// <summary>
        /// The action requires a single selected object and is not tied to saved object-space
        /// criteria.
        /// </summary>
        private ElrivioSimpleAction CreateExecuteNodeAction(XafActionFactory factory)
            => factory
              .CreateSimpleAction(nameof(ExecuteNodeAction), SecurityMode.Optional)
              .SetCategory("Edit")
              .SetSelectionDependency(SelectionDependencyType.RequireSingleObject)
              .WithoutSavedObjectSpaceCriteria()
              .OnExecute(ExecuteNodeActionOnExecute)
              .Build();

        private void ExecuteNodeActionOnExecute(SimpleExecuteContext context)
        {
            // Application must implement IMqttApplication, or this cast throws
            // InvalidCastException.
            var mqtt = (IMqttApplication)Application;
            foreach (var executableNode in GetSelectedObjects<ExecutableNode>())
            {
                // The cast assumes the node's board is a board instance; any other board type
                // throws here.
                var board = (MonitoringBoardInstance)executableNode.MonitoringBoard;

                // For example, service code "S1", board id 5 and node id 7 give
                // "BOMES/MonitoringService/S1/5/Execute/7/Request"; the message carries no
                // payload.
                var topic
                    = $"BOMES/MonitoringService/{board.MonitoringService.Code}/{board.Id}/Execute/{executableNode.Id}/Request";

                var request = new MqttApplicationMessageBuilder()
                             .WithTopic(topic)
                             .Build();

                mqtt.MqttClient.Enqueue(request, true);
            }
        }
    }
}
