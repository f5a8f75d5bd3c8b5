/*
 * Gives Metric views an edit action that needs exactly one selected metric. Running it loads that
 * metric into a fresh object space, opens it in a modal detail view whose dialog controller saves
 * on accept, and then refreshes this view's object space.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using XAF.Module.ELRIVIO;
using VELTETOR.BOMES.Persistent;


namespace XAF.Module.Win.Controllers
{
    public class MetricViewController : ElrivioWinViewController
    {
        #region Properties

        public ElrivioSimpleAction ModifyValuesAction { get; private set; }
        #endregion

        public MetricViewController()
        {
            TargetObjectType = typeof(Metric);
        }

        protected override void CreateActionsCore(XafActionFactory factory)
        {
            base.CreateActionsCore(factory);

            // RequireSingleObject ensures one selection, so FirstOrDefault below picks that
            // metric.
            ModifyValuesAction = factory.CreateSimpleAction("ModifyValuesAction")
                .SetCategory("Edit")
                .SetImageName("BO_MetricValue")
                .SetNesting(Nesting.Root)
                .WithoutWaitForm()
                .SetSelectionDependency(SelectionDependencyType.RequireSingleObject)
                .OnExecute(ModifyValuesActionOnExecute)
                .Build();
        }

        private void ModifyValuesActionOnExecute(SimpleExecuteContext context)
        {
            // A separate object space keeps dialog edits out of this view's space; changes arrive
            // only through the save on accept and the refresh below.
            var objectSpace = Application.CreateElrivioObjectSpace();
            var metric = GetSelectedObjects<Metric>(objectSpace).FirstOrDefault();

            // Modal Dialog
            var dv = Application.CreateDetailView(objectSpace, "Metric_Modify_DetailView", true, metric);

            var dc = new DialogController();
            dc.SaveOnAccept = true;

            var sv = new DevExpress.ExpressApp.ShowViewParameters(dv);
            sv.CreateAllControllers = true;
            sv.Controllers.Add(dc);
            sv.TargetWindow = TargetWindow.NewModalWindow;

            // Uses this frame and action as the source, with every controller created plus the
            // dialog controller added.
            Application.ShowViewStrategy.ShowView(sv, new DevExpress.ExpressApp.ShowViewSource(this.Frame, ModifyValuesAction));

            // Refresh ListView
            this.ObjectSpace?.Refresh();
        }
        }
}
