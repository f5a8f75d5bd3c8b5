/*
 * Shows the cron expression templates in a modal lookup list and returns the one the user accepts,
 * taken into the caller's object space. AskForTemplate works in a nested object space and gets the
 * list view from CreatePopupListView. That method fills a collection source from
 * CronExpressionTemplateManager and keeps the accept action enabled only while exactly one row is
 * selected. An Accepting handler captures the selection, and the captured object is then fetched
 * through GetObject into the outer object space. Each handler is detached when its controller or
 * list view is disposed.
 */
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.TaskServer;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Cron
{
    public static class CronExpressionTemplateViewHandler
    {
        public static CronExpressionTemplate AskForTemplate(IElrivioObjectSpace objectSpace, XafApplication application)
        {
            // Set only by the Accepting handler below; it stays null unless a selection was
            // captured.
            CronExpressionTemplate template = null;
            using (var nestedObjectSpace = objectSpace.CreateNestedObjectSpace())
            {
                var dialogController = new DialogController();
                // Accepting the dialog commits the nested object space.
                dialogController.SaveOnAccept = true;

                var listView = CreatePopupListView(application, nestedObjectSpace, dialogController);
                void onAccepting(object sender, DialogControllerAcceptingEventArgs e)
                {
                    // FirstOrDefault together with "as" gives null for an empty selection or for
                    // an object that is not a template.
                    template = ((List<object>)listView.GetSelectedObjects()).FirstOrDefault() as CronExpressionTemplate;
                }
                dialogController.Accepting += onAccepting;
                void onDisposed(object sender, EventArgs e)
                {
                    // Detaching both handlers on dispose releases the closures over listView and
                    // template.
                    dialogController.Disposed -= onDisposed;
                    dialogController.Accepting -= onAccepting;
                }
                dialogController.Disposed += onDisposed;

                var parameters = new ShowViewParameters(listView);
                parameters.CreateAllControllers = true;
                parameters.TargetWindow = TargetWindow.NewModalWindow;
                parameters.Controllers.Add(dialogController);
                application.ShowViewStrategy.ShowView(parameters, new ShowViewSource(null, null));
                // The selected object belongs to the nested space, which is disposed when the
                // using block ends, so it is fetched into the outer objectSpace first.
                template = objectSpace.GetObject<CronExpressionTemplate>(template);
            }
            return template;
        }

        private static ListView CreatePopupListView(XafApplication application, IElrivioObjectSpace objectSpace, DialogController dialogController)
        {
            var listViewId = nameof(CronExpressionTemplate) + "_LookupListView";
            var cs = new CollectionSource(objectSpace, typeof(CronExpressionTemplate), false, CollectionSourceMode.Normal);
            // Only templates returned by the manager for this session are added, one at a time, to
            // the list's source.
            foreach (CronExpressionTemplate item in CronExpressionTemplateManager.GetTemplates(objectSpace.ElrivioSession, null))
            {
                cs.Add(item);
            }
            var listView = application.CreateListView(listViewId, cs, false);

            // The same key is used to set and to update the disabling entry, so this one entry
            // controls Accept; it starts false because nothing is selected yet.
            string disabledMessage = "One selected item is required";
            dialogController.AcceptAction.Enabled[disabledMessage] = false;
            listView.SelectionChanged += onSelectionChanged;
            void onSelectionChanged(object selectionChangedSender, EventArgs selectionChangedArgs)
            {
                // Example: selecting two rows gives Count 2, so the entry stays false and Accept
                // remains disabled.
                dialogController.AcceptAction.Enabled[disabledMessage] = listView.SelectedObjects.Count == 1;
            }

            listView.Disposing += onListViewDisposing;
            void onListViewDisposing(object disposedSender, System.ComponentModel.CancelEventArgs disposedArgs)
            {
                // The sender is the list view this handler was attached to, so both subscriptions
                // are removed from that instance.
                var disposedListView = ((ListView)disposedSender);
                disposedListView.SelectionChanged -= onSelectionChanged;
                disposedListView.Disposing -= onListViewDisposing;
            }

            return listView;
        }
    }
}
