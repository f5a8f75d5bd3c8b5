/*
 * Keeps the main window's navigation, status display and document captions in step with what the
 * user is doing. When the window template changes, it follows the template's document manager and
 * tabbed view, so that activating a diagram list view selects the matching navigation item. A veto
 * handler blocks automatic selection of the processing-node list view unless this controller makes
 * that selection itself, which it signals through a flag. After the main form is first shown, it
 * enqueues an MQTT status request and starts a ten-second timer that pings the MQTT client and
 * refreshes the task-server status in the ribbon. It also offers a JSON monitoring-board import
 * action and, in tabbed MDI mode, replaces native MDI document captions with the object named by a
 * diagram's filter key.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.ExpressApp.Win.Templates;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using VELTETOR.BOMES;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Code.Navigation;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Templates;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using MQTTnet;
using XAF.Module.ELRIVIO;
using XAF.Module.Win.Localization;
using XAF.Module.Win.Messaging;
using NativeMdi = DevExpress.XtraBars.Docking2010.Views.NativeMdi;

namespace XAF.Module.Win.Controllers
{
    /// <summary>
    /// Activation subscribes to frame, window and navigation events, and deactivation removes those
    /// subscriptions and the timer.
    /// </summary>
    public class GeneralWinWindowController : ElrivioWindowController
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Static, so every instance shares it; each call to CreateActionsCore overwrites it with
        /// that instance's action.
        /// </summary>
        public static ElrivioSimpleAction ImportMonitoringBoardAction { get; private set; }

        /// <summary>
        /// Looked up from the frame on activation and may be null, so every navigation-sync path
        /// checks for null first.
        /// </summary>
        private ElrivioShowNavigationItemController ElrivioShowNavigationItemController { get; set; }
        /// <summary>
        /// Kept so the ViewChanged handler can be detached from the previous manager when the
        /// template changes and on deactivation.
        /// </summary>
        private DocumentManager TemplateDocumentManager { get; set; }
        /// <summary>
        /// Its DocumentActivated event drives the navigation sync and is rewired whenever the
        /// manager's view changes.
        /// </summary>
        private TabbedView TemplateDocumentManagerTabbedView { get; set; }
        /// <summary>
        /// True only while this controller calls UpdateSelectedItem itself, which lets its own
        /// selection of the processing-node list view pass the veto in
        /// ElrivioShowNavigationItemController_CustomUpdateSelectedItem.
        /// </summary>
        private bool CustomNavibationUpdate { get; set; }
        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread where the ribbon can be updated.
        /// </summary>
        private System.Windows.Forms.Timer TaskServerAvailabilityTimer { get; set; }


        public GeneralWinWindowController()
        {
            InitializeComponent();
            // Limits the controller to the main window, where the document host and ribbon live.
            TargetWindowType = WindowType.Main;
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            Frame.TemplateChanged += this.Frame_TemplateChanged;

            ElrivioShowNavigationItemController = Frame.GetController<ElrivioShowNavigationItemController>();
            if (ElrivioShowNavigationItemController != null)
            {
                ElrivioShowNavigationItemController.CustomUpdateSelectedItem += ElrivioShowNavigationItemController_CustomUpdateSelectedItem;
            }

            Window.TemplateChanged += Window_TemplateChanged;
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            if (ElrivioShowNavigationItemController != null)
                ElrivioShowNavigationItemController.CustomUpdateSelectedItem -= this.ElrivioShowNavigationItemController_CustomUpdateSelectedItem;

            Window.TemplateChanged -= Window_TemplateChanged;
            this.Frame.TemplateChanged -= this.Frame_TemplateChanged;
            if (TemplateDocumentManager != null)
            {
                TemplateDocumentManager.ViewChanged -= this.TemplateDocumentManager_ViewChanged;
            }

            if (TemplateDocumentManagerTabbedView != null)
            {
                TemplateDocumentManagerTabbedView.DocumentActivated -= this.OnUpdateNavigationAfterDocumentActivated;
            }


            // Detaches only under the same TabbedMDI condition under which Frame_TemplateChanged
            // attached the handler.
            if (((IModelOptionsWin)Application.Model.Options).UIType == UIType.TabbedMDI)
            {
                var template = Frame.Template as IXafDocumentsHostWindow;
                if (template != null && template.DocumentManager != null)
                    template.DocumentManager.ViewChanged -= DocumentManager_ViewChanged;
            }

            this.DisposeTimer();
        }

        /// <summary>
        /// Detaches Tick before disposing and nulls the field, so repeated calls are harmless and
        /// the old timer can no longer fire into this controller.
        /// </summary>
        private void DisposeTimer()
        {
            if (this.TaskServerAvailabilityTimer != null)
            {
                this.TaskServerAvailabilityTimer.Tick -= this.TaskServerAvailabilityTimer_Tick;
                this.TaskServerAvailabilityTimer.Dispose();
                this.TaskServerAvailabilityTimer = null;
            }

        }

        private void Window_TemplateChanged(object sender, EventArgs e)
        {
            if (Window.Template is IDocumentsHostWindow)
            {
                IDocumentsHostWindow documentHost = Window.Template as IDocumentsHostWindow;

                // Unhooking the old manager first keeps a replaced template from raising events
                // into this controller and avoids duplicate handlers.
                if (this.TemplateDocumentManager != null)
                {
                    this.TemplateDocumentManager.ViewChanged -= this.TemplateDocumentManager_ViewChanged;
                }
                this.TemplateDocumentManager = documentHost.DocumentManager;
                this.TemplateDocumentManager.ViewChanged += this.TemplateDocumentManager_ViewChanged;

            }

            if(Window.Template is System.Windows.Forms.Form)
            {
                System.Windows.Forms.Form form = Window.Template as System.Windows.Forms.Form;

                // Subscribed on every template change; Form_Shown removes itself after the first
                // Shown event, so it runs once per form.
                form.Shown += this.Form_Shown;
            }
        }

        /// <summary>
        /// Runs once per form: it refreshes the unknown-status text, requests current status over
        /// MQTT and restarts the availability timer.
        /// </summary>
        private void Form_Shown(object sender, EventArgs e)
        {
            if (sender is IRibbonFormTemplate)
            {
                IRibbonFormTemplate form = sender as IRibbonFormTemplate;

                XafToMqttMessageMapping.UpdateUnknownStatusMessage(form);
            }
            System.Windows.Forms.Form senderForm = sender as System.Windows.Forms.Form;
            senderForm.Shown -= this.Form_Shown;

            // Trigger Status-Request after GUI has been shown
            try
            {
                // The topic below puts this code between a fixed prefix and the
                // "RunningNodesCount/Request" suffix; with code "X" it becomes
                // ".../MonitoringService/X/RunningNodesCount/Request".
                string monitoringServiceCode = MonitoringService.GetCurrentMonitoringServiceCode("DEFAULT");

                // The cast throws if the application is not an MQTT application; the empty catch
                // swallows that, so the timer below still starts.
                IMqttApplication mqttApplication = (IMqttApplication)Application;
                string requestTopic = "BOMES/MonitoringService/" + monitoringServiceCode + "/RunningNodesCount/Request";
                MqttApplicationMessage msg = new MqttApplicationMessageBuilder()
                    .WithTopic(requestTopic)
                    .Build();
                // The message carries only a topic and no payload, and is queued rather than
                // awaited, so showing the form never waits on the broker.
                mqttApplication.MqttClient.Enqueue(msg);
            }
            catch
            {
            }

            // Drops any timer left from an earlier Shown event, so only one timer ticks at a time.
            DisposeTimer();

            this.TaskServerAvailabilityTimer = new System.Windows.Forms.Timer();
            // 10000 ms, so connectivity is checked every ten seconds.
            this.TaskServerAvailabilityTimer.Interval = 10000;
            this.TaskServerAvailabilityTimer.Tick += this.TaskServerAvailabilityTimer_Tick;
            this.TaskServerAvailabilityTimer.Start();
        }



        /// <summary>
        /// Does nothing unless the window template is a ribbon form; otherwise it marks the task
        /// server online or offline and redraws the status message.
        /// </summary>
        private void TaskServerAvailabilityTimer_Tick(object? sender, EventArgs e)
        {
            IRibbonFormTemplate ribbonFormTemplate = this.Window?.Template as IRibbonFormTemplate;

            if(ribbonFormTemplate != null)
            {
                // Stays false, meaning offline, unless a ping actually succeeds.
                bool connected = false;
                XafApplication application = this.Application;

                if(application is IMqttApplication mqtt)
                {
                    // Pings only a client that reports itself connected; a missing or disconnected
                    // client counts as offline without a ping.
                    if(mqtt?.MqttClient != null && mqtt.MqttClient.IsConnected)
                    {
                        try
                        {
                            // Wait blocks the tick until the ping completes; any exception,
                            // including a failed ping, leaves connected false.
                            TaskUtils.ToSynchronousTask(() => mqtt.MqttClient.PingAsync()).Wait();
                            connected = true;
                        }
                        catch
                        {
                        }
                    }
                }

                if(connected)
                {
                    XafToMqttMessageMapping.UpdateTaskServerOnline();
                }
                else
                {
                    XafToMqttMessageMapping.UpdateTaskServerOffline();
                }

                // Runs after every online/offline update, so the ribbon shows the state just set.
                XafToMqttMessageMapping.UpdateStatusMessage(ribbonFormTemplate);
            }


        }

        /// <summary>
        /// Moves the DocumentActivated subscription from the old view to the new one; views that
        /// are not tabbed leave the field null and get no handler.
        /// </summary>
        private void TemplateDocumentManager_ViewChanged(object sender, ViewEventArgs args)
        {
            if(this.TemplateDocumentManagerTabbedView != null)
            {
                TemplateDocumentManagerTabbedView.DocumentActivated -= this.OnUpdateNavigationAfterDocumentActivated;
            }

            this.TemplateDocumentManagerTabbedView = args.View as TabbedView;
            if (this.TemplateDocumentManagerTabbedView != null)
            {
                TemplateDocumentManagerTabbedView.DocumentActivated += this.OnUpdateNavigationAfterDocumentActivated;
            }
        }

        /// <summary>
        /// Syncs navigation only for diagram list views. A filter key selects the first visible
        /// navigation item whose list view's class type equals the key's object type; the
        /// processing-node list view instead selects its own fixed shortcut.
        /// </summary>
        private void OnUpdateNavigationAfterDocumentActivated(object sender, DocumentEventArgs e)
        {
            if (this.ElrivioShowNavigationItemController != null)
            {
                if(e.Document.Control is DevExpress.ExpressApp.Templates.IViewHolder viewHolder)
                {
                    if(viewHolder.View is ListView listView)
                    {
                        // Handle diagram views
                        if(DiagramExtensions.IsDiagramViewId(listView.Id))
                        {
                            MonitoringDesigner.ViewFilterKey filterKey = DiagramExtensions.FindFilterKey(listView);
                            if(filterKey != null)
                            {
                                // Walks the visible items in order, and FirstOrDefault gives null
                                // when no item's list-view model class matches, in which case
                                // nothing is selected.
                                ElrivioNavigationItem navigationItem = ElrivioShowNavigationItemController.GetNavigationShapshot().GetVisibleNavigationItems().FirstOrDefault(x => x.Model?.View is DevExpress.ExpressApp.Model.IModelListView modelListView &&
                                                                    modelListView.ModelClass != null &&
                                                                    modelListView.ModelClass.TypeInfo != null &&
                                                                    modelListView.ModelClass.TypeInfo.Type == filterKey.ObjectType);

                                if (navigationItem != null)
                                {
                                    try
                                    {
                                        // Raising the flag before UpdateSelectedItem lets this
                                        // selection past the veto handler; finally clears it even
                                        // if the update throws.
                                        CustomNavibationUpdate = true;
                                        ViewShortcut viewShortcut = new ViewShortcut(navigationItem.Model.View.Id, null);
                                        this.ElrivioShowNavigationItemController.UpdateSelectedItem(viewShortcut);
                                    }
                                    finally
                                    {
                                        CustomNavibationUpdate = false;
                                    }
                                }
                            }
                            else
                            {
                                // If listView has no filterKey, we have to update the navigation content manually
                                if(listView.Id == "ProcessingNode_ListView")
                                {
                                    // hiermit wird vermieden, dass der NavigationItem "ProcessingNode_ListView" beim Doubleclick
                                    // auf eine Ontology in den TreeView angezeigt wird.
                                    try
                                    {
                                        // Same flag pattern as above, so this deliberate selection
                                        // of the processing-node view is not vetoed by the handler
                                        // below.
                                        CustomNavibationUpdate = true;
                                        ViewShortcut viewShortcut = new ViewShortcut("ProcessingNode_ListView", null);
                                        this.ElrivioShowNavigationItemController.UpdateSelectedItem(viewShortcut);
                                    }
                                    finally
                                    {
                                        CustomNavibationUpdate = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Beim Prozessdesigner wird bei Doubleclick auf Ontologie automatisch der ListView "ProcessingNode_ListView"
        // im Folgenden blockiert.
        private void ElrivioShowNavigationItemController_CustomUpdateSelectedItem(object sender, CustomUpdateSelectedItemEventArgs e)
        {
            // Affects only a proposed item whose data is a ViewShortcut for the processing-node
            // list view; all others, and every proposal made while the flag is set, pass
            // unchanged.
            if (!this.CustomNavibationUpdate && e.ProposedSelectedItem != null)
            {
                ViewShortcut shortcut = e.ProposedSelectedItem.Data as ViewShortcut;
                if(shortcut != null)
                {
                    if(shortcut.ViewId == "ProcessingNode_ListView")
                    {
                        e.Handled = true;
                        e.ProposedSelectedItem = null;
                    }
                }
            }
        }

        protected override void CreateActionsCore(XafActionFactory factory)
        {
            base.CreateActionsCore(factory);
            // Created under the secured object-space mode and without the automatic wait form,
            // because the execute handler shows and hides its own.
            ImportMonitoringBoardAction = factory.CreateSimpleAction("ImportMonitoringBoardAction", SecurityMode.SecuredObjectSpace)
                .SetCategory("Import")
                .SetImageName("BO_MonitoringBoard")
                .WithoutWaitForm()
                .OnExecute(ImportMonitoringBoardActionExecute)
                .Build();
        }

        /// <summary>
        /// Lets the user pick one or more JSON files, restores a monitoring board from each into
        /// one shared unit of work, tries to promote each to a new version and commits once at the
        /// end. An exception from any file skips the commit and shows an error alert.
        /// </summary>
        private void ImportMonitoringBoardActionExecute(SimpleExecuteContext context)
        {
            using (var saveFileDialog = Application.CreateOpenFileDialog())
            {
                saveFileDialog.MultiSelect = true;
                saveFileDialog.Filter = "json file|*.json";

                if ((saveFileDialog.ShowDialog() == GeneralDialogResult.OK) && (saveFileDialog.FileNames != null) && (saveFileDialog.FileName.Length > 0))
                {
                    try
                    {
                        // Shown manually after the dialog closes, so it does not cover the file
                        // picker; finally hides it on every path.
                        Application.ShowWaitForm();
                        using (IElrivioUnitOfWork unit = this.UnitOfWorkFactory.CreateUnitOfWork())
                        {
                            foreach (string filename in saveFileDialog.FileNames)
                            {
                                var contents = System.IO.File.ReadAllText(filename);
                                var monitoringBoard = MonitoringBoardJsonHelper.RestoreMonitoringBoardFromJson(unit, contents, null);

                                monitoringBoard.TryPromoteToNewVersion();
                            }
                            unit.CommitChanges();
                        }

                        string title = LocalizationResource.ImportSuccess;
                        string message = LocalizationResource.ImportSuccess_Message;
                        Application.ShowAlert(message, title, VELTETOR.Enterprise.UI.Alert.ElrivioAlertLevel.Information);
                    }
                    catch (DevExpress.Persistent.Validation.ValidationException)
                    {
                        throw;
                    }
                    catch (System.Exception ex)
                    {
                        string title = LocalizationResource.ImportFailed;
                        string message = LocalizationResource.ImportFailed_Message;

                        // Show the custom alert.
                        var alertInfo = new VELTETOR.Enterprise.UI.Alert.ElrivioAlertInfo(title, message);
                        alertInfo.ImageName = "ErrorReporter_Error";
                        // The callback captures the exception, so the full details are shown only
                        // when the user clicks the button.
                        alertInfo.Buttons.Add(new VELTETOR.Enterprise.UI.Alert.ElrivioAlertButton(LocalizationResource.MoreInformation, "Action_Open_Object", () => {
                            IndependentMessageBox.Show(Application, ex.ToFullString());
                        }));

                        Application.ShowAlert(alertInfo);
                    }
                    finally
                    {
                        Application.HideWaitForm();
                    }
                }
            }
        }

        /// <summary>
        /// Renames the activated document only when it is a native MDI document that holds a view.
        /// </summary>
        private void DocumentActivated(DocumentEventArgs e)
        {
            NativeMdi.Document doc = GetActiveDocument(e);
            if (doc != null)
                doc.Caption = GetCaption(doc);
        }

        /// <summary>
        /// Returns null when the document has no form, its form holds no view, or it is not a
        /// native MDI document.
        /// </summary>
        private NativeMdi.Document GetActiveDocument(DocumentEventArgs e)
        {
            NativeMdi.Document result = null;
            if (e.Document?.Form is DevExpress.ExpressApp.Templates.IViewHolder)
            {
                result = e.Document as NativeMdi.Document;
            }
            return result;
        }

        /// <summary>
        /// Under tabbed MDI, hooks the new template's document manager so that later view changes
        /// wire caption updates.
        /// </summary>
        private void Frame_TemplateChanged(object sender, EventArgs e)
        {
            if (((IModelOptionsWin)Application.Model.Options).UIType == UIType.TabbedMDI)
            {
                var template = this.Frame.Template as IXafDocumentsHostWindow;
                if (template != null)
                    template.DocumentManager.ViewChanged += this.DocumentManager_ViewChanged;
            }
        }

        private void DocumentManager_ViewChanged(object sender, ViewEventArgs args)
        {
            // Adds the caption handler to each new view as the manager switches views.
            args.View.DocumentActivated += this.View_DocumentActivated;
        }

        private void View_DocumentActivated(object sender, DocumentEventArgs e)
        {
            DocumentActivated(e);
        }

        private string GetCaption(NativeMdi.Document document)
        {
            string result = document.Caption;

            if (Application.MainWindow != null)
            {
                MdiShowViewStrategy mdiShowViewStrategy = Application.ShowViewStrategy as MdiShowViewStrategy;
                if (mdiShowViewStrategy != null)
                {
                    DevExpress.ExpressApp.Win.WinWindow winWindow = mdiShowViewStrategy.GetActiveInspector();
                    ListView listViewX = null; 
                    if (winWindow != null)
                    {
                        if (winWindow.View is ListView)
                        {
                            listViewX = winWindow.View as ListView;
                        }
                    }
                    if (listViewX == null)
                    {
                        // Get list view for dashboard designer
                        if (document.Form is DevExpress.ExpressApp.Templates.IViewHolder)
                        {
                            DevExpress.ExpressApp.View view = (document.Form as DevExpress.ExpressApp.Templates.IViewHolder).View;
                            if (view is ListView)
                            {
                                listViewX = view as ListView;
                            }
                        }
                    }

                    if (listViewX != null)
                    {
                        MonitoringDesigner.ViewFilterKey filterKey = DiagramExtensions.FindFilterKey(listViewX);
                        if (filterKey != null)
                        {
                            var obj = listViewX.ObjectSpace.GetObjectByKey(filterKey.ObjectType, filterKey.ObjectId) as ElrivioBaseObject;
                            // "??" binds tighter than "?:", so a null caption counts as unmarked;
                            // concatenating null with the text yields just the text.
                            if (obj != null)
                                result = (document.Caption?.StartsWith('*') ?? false ? "*" : null) + obj.ToString();
                        }
                    }
                }
            }
            return result;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the component container set up in InitializeComponent before base disposal.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }

}
