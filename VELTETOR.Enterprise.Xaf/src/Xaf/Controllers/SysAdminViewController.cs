/*
 * Adds system-administrator tools to views: temporarily unlocking selected lockable objects,
 * switching a root list view between list-only and split layouts, showing an evaluation of the
 * selected objects in a modal popup, and editing a documentation page for the current view in a
 * modal dialog. The constructor calls InitializeComponent, which creates the action objects and
 * wires each one to its Execute handler. OnViewChanged turns the unlock action on or off for each
 * view's object type, and OnActivated may turn off the layout switch. The layout switch writes to
 * the view's model and then recreates the frame's view.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.ObjectLocking;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.MasterDetailMode;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.NodeGenerators;
using DevExpress.ExpressApp.Layout;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;

namespace VELTETOR.Enterprise.Xaf.Controllers;

public partial class SysAdminViewController : ElrivioViewController
{
    private const int DEFAULT_SPLITTER_POSITION = 500;
    public override bool OnlyForSysAdmin => true;

    public SysAdminViewController() => InitializeComponent();

    protected override void OnViewChanged()
    {
        base.OnViewChanged();
        bool enableByViewByObjectType = false;
        if (View != null && View.ObjectTypeInfo != null)
        {
            if (View.ObjectTypeInfo.Implements<IBaseObjectLocking>())
            {
                enableByViewByObjectType = true;
            }
        }
        // The IBaseObjectLocking key names this reason in the Active list. The action stays off
        // when there is no view, when the view has no type info, or when the type does not
        // implement IBaseObjectLocking.
        SetObjectsAsTemporarilyUnlockedAction.Active[nameof(IBaseObjectLocking)] = enableByViewByObjectType;
    }

    protected override void OnActivated()
    {
        base.OnActivated();
        OnMasterDetailModeActivated();
    }

    protected override void OnViewControlsCreated() => base.OnViewControlsCreated();

    protected override void OnDeactivated() => base.OnDeactivated();

    private void SetObjectsAsTemporarilyUnlockedAction_Execute(object sender, SimpleActionExecuteEventArgs e)
    {
        // Cast throws if a selected object does not implement IBaseObjectLocking. The cast depends
        // on OnViewChanged having turned the action off for other object types.
        View.GetSelectedObjects().Cast<IBaseObjectLocking>().ForEach(i =>
        {
            i.SetObjectAsTemporarilyUnlocked(true);
        });
    }

    private void OnMasterDetailModeActivated()
    {
        if (GetType() == typeof(ViewController<ListView>) && !((IMasterDetailModeCanBeManagedByUser)View.Model).MasterDetailModeCanBeManagedByUser)
        {
            SwitchMasterDetailModeAction.Active.SetItemValue(SwitchMasterDetailModeAction.Id, false);
        }
    }

    private void SwitchMasterDetailModeAction_Execute(object sender, SingleChoiceActionExecuteEventArgs e)
    {
        if (!View.IsRoot)
        {
            throw new InvalidOperationException("Změnit MasterDetailMode jde pouze u Root evidence.");
        }
        // A choice item without Data does nothing. A Data string that matches none of the branches
        // leaves recreateAutomaticFrameView false, so the view is not recreated.
        if (e.SelectedChoiceActionItem.Data != null)
        {
            bool recreateAutomaticFrameView = false;
            ListView listView = (ListView)View;
            // These strings match the Data values given to the three choice items in
            // InitializeComponent.
            if (e.SelectedChoiceActionItem.Data.ToString() == "ListViewOnly")
            {
                SwitchMasterDetailMode(listView, MasterDetailMode.ListViewOnly, null);
                recreateAutomaticFrameView = true;
            }
            else if (e.SelectedChoiceActionItem.Data.ToString() == "Horizontal")
            {
                SwitchMasterDetailMode(listView, MasterDetailMode.ListViewAndDetailView, FlowDirection.Horizontal);
                recreateAutomaticFrameView = true;
            }
            else if (e.SelectedChoiceActionItem.Data.ToString() == "Vertical")
            {
                SwitchMasterDetailMode(listView, MasterDetailMode.ListViewAndDetailView, FlowDirection.Vertical);
                recreateAutomaticFrameView = true;
            }
            if (recreateAutomaticFrameView)
            {
                // Recreates the frame's view so that it is built again from the model values that
                // were just changed.
                Frame.RecreateFrameView();
            }
        }
    }

    /// <summary>
    /// Writes the mode into the list view's model node. For ListViewOnly, flowDirection is null, so
    /// the split layout keeps its stored values. Example: with Horizontal and a stored position of
    /// 150, the position becomes 500 and the direction becomes Horizontal, while a stored position
    /// of 320 stays 320.
    /// </summary>
    private void SwitchMasterDetailMode(ListView listView, MasterDetailMode masterDetailMode, FlowDirection? flowDirection)
    {
        IModelListView modelListView = listView.Model;
        modelListView.MasterDetailMode = masterDetailMode;
        if (flowDirection != null)
        {
            if (modelListView.SplitLayout.SplitterPosition == 150)
            {
                modelListView.SplitLayout.SplitterPosition = DEFAULT_SPLITTER_POSITION;
            }
            modelListView.SplitLayout.Direction = flowDirection.Value;
        }
    }

    private void ShowObjectEvaluationResultAction_Execute(object sender, SimpleActionExecuteEventArgs e)
    {
        // A new object space holds the evaluation object, so it is kept apart from the current
        // view's object space.
        IObjectSpace objectSpace = Application.CreateObjectSpace();
        ObjectEvaluation evaluation = objectSpace.CreateObject<ObjectEvaluation>();
        // Cast throws for a selected object that is not an ElrivioBaseObject. The designer limits
        // the action's target object type to that class.
        evaluation.RelatedObjects.AddRange(View.GetSelectedObjects().Cast<ElrivioBaseObject>());
        evaluation.SetTargetType(View.ObjectTypeInfo.Type);
        DetailView dv = Application.CreateDetailView(objectSpace, evaluation);
        dv.ViewEditMode = ViewEditMode.View;

        ShowViewParameters parameter = new ShowViewParameters();
        parameter.CreatedView = dv;
        parameter.TargetWindow = TargetWindow.NewModalWindow;
        parameter.CreateAllControllers = true;
        parameter.Context = TemplateContext.PopupWindow;

        // The list is cleared first, so the evaluation controller is the only controller added
        // explicitly. CreateAllControllers is still set to true above.
        parameter.Controllers.Clear();
        ObjectEvaluationViewController objectEvaluationViewController = Application.CreateController<ObjectEvaluationViewController>();
        parameter.Controllers.Add(objectEvaluationViewController);

        Application.ShowViewStrategy.ShowView(parameter, new ShowViewSource(null, null));
    }

    private void SetDocumentationPageToViewAction_Execute(object sender, SimpleActionExecuteEventArgs e)
    {
        IElrivioObjectSpace objectSpace = null;
        ShowViewParameters parameter = null;
        DialogController dialogController = null;
        try
        {
            try
            {
                // The wait form covers building the object, its detail view and the dialog
                // controller. The inner finally hides it even if one of these steps throws, and in
                // every case it is hidden before the modal view is shown.
                Application.ShowWaitForm();
                objectSpace = Application.CreateElrivioObjectSpace();
                var documentationPageToView = new DocumentationPageToView(objectSpace.ElrivioUnitOfWork.Session, View);
                parameter = new ShowViewParameters()
                {
                    CreatedView = Application.CreateDetailView(objectSpace, documentationPageToView, true),
                    TargetWindow = TargetWindow.NewModalWindow,
                    CreateAllControllers = true,
                    NewWindowTarget = NewWindowTarget.Separate,
                    Context = TemplateContext.PopupWindow,
                };
                dialogController = Application.CreateController<DialogController>();
                dialogController.AcceptAction.Execute += AcceptAction_Execute;
                dialogController.AcceptAction.HandleException += AcceptAction_HandleException;
                parameter.Controllers.Add(dialogController);
            }
            finally
            {
                Application.HideWaitForm();
            }
            if (parameter != null)
            {
                Application.ShowViewStrategy.ShowView(parameter, new ShowViewSource(null, null));
            }
        }
        finally
        {
            // Runs after ShowView returns or throws, and removes the exception handler from the
            // dialog's accept action.
            if (dialogController != null)
            {
                dialogController.AcceptAction.HandleException -= AcceptAction_HandleException;
            }
        }
    }

    private void AcceptAction_Execute(object sender, SimpleActionExecuteEventArgs e)
    {
        // Saves only when the dialog's current object is a DocumentationPageToView, and any other
        // object is ignored.
        if (e.CurrentObject != null && e.CurrentObject is DocumentationPageToView documentationPageToView)
        {
            documentationPageToView.Save();
        }
    }

    private void AcceptAction_HandleException(object sender, HandleExceptionEventArgs e)
    {
        // Shows the exception's message in a message box and marks the exception handled, so an
        // error during accept is reported to the user and not passed on.
        IndependentMessageBox.Show(Application, e.Exception.Message);
        e.Handled = true;
    }
}
