/*
 * Applies automatic layouts to the application model's views and reports the result in an alert.
 * LayoutApplication first runs a DetailViewDesigner over each qualifying detail view and a
 * ListViewDesigner over each unlocked list view nested in it. It records the handled list view IDs
 * in a set, so a list view nested in several detail views is laid out once. It then lays out the
 * qualifying list views that are not yet in that set. UnlockNestedListViews uses a broader detail
 * view filter and adds up the counts returned by DetailViewDesigner.UnlockNestedListViews.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Win.Code;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Win;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DevExpress.DataAccess.Sql;
using DevExpress.ExpressApp.Utils;
using DevExpress.Xpo.DB;
using VELTETOR.Enterprise.Xaf.Win.Code.ApplicationDesign;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.Xpo;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Templates;

namespace VELTETOR.Enterprise.Xaf.Win.Code.ApplicationDesign
{
    public class ApplicationDesigner
    {
        private XafApplication Application { get; set; }
        public ApplicationDesigner(XafApplication application)
        {
            this.Application = application;
        }

        public void LayoutApplication()
        {
            // Only concrete, persistent, unlocked detail views of types under the VELTETOR prefix
            // but outside VELTETOR.Enterprise are laid out.
            var detailViews = Application.Model.Views.GetNodes<IModelDetailView>().
                Where(i => i is IModelObjectView && !i.ModelClass.TypeInfo.IsInterface && !i.ModelClass.TypeInfo.IsAbstract &&
                           i.ModelClass.TypeInfo.FullName.StartsWith("VELTETOR") && !typeof(IElrivioNonPersistentObject).IsAssignableFrom(i.ModelClass.TypeInfo.Type) &&
                           i is IModelLayoutLocking { LockLayout: false } && !i.ModelClass.TypeInfo.FullName.StartsWith("VELTETOR.Enterprise.")).ToArray();
            // Both passes share this set: the nested pass fills it, the standalone filter excludes
            // its IDs, and the standalone pass adds to it, so the final count covers both kinds.
            // 50 is only the initial capacity.
            var handledListViewIds = new HashSet<string>(50);
            foreach (var detailView in detailViews)
            {
                var viewDesigner = new DetailViewDesigner(detailView);
                // Each detail view is laid out before its nested list views are visited.
                viewDesigner.LayoutView();

                //Layout included list views
                foreach (var item in detailView.Items)
                {
                    if (item is IModelMemberViewItem memberViewItem)
                    {
                        if (memberViewItem.View is IModelListView listViewInDetail)
                        {
                            // The LockLayout test runs first, so locked list views are never
                            // recorded. HashSet.Add returns false for an ID already present, so a
                            // list view met again in a later detail view is skipped.
                            if (listViewInDetail is IModelLayoutLocking { LockLayout: false } && handledListViewIds.Add(listViewInDetail.Id))
                            {
                                // The member that shows the nested list is passed along; the
                                // standalone pass below passes null instead.
                                new ListViewDesigner(listViewInDetail, memberViewItem.ModelMember).LayoutView();
                            }
                        }
                    }
                }
            }

            // Taken from the filtered array, so every qualifying detail view is counted, whatever
            // its layout produced; sorted for the diagnostics text.
            var detailViewIds = detailViews.Select(x => x.Id).OrderBy(x => x).ToArray();

            //Layout remaining list views
            var standaloneListViews = Application.Model.Views.GetNodes<IModelListView>().Where(i => i.ModelClass != null && !i.ModelClass.TypeInfo.IsInterface &&
                    i.ModelClass.TypeInfo.FullName.StartsWith("VELTETOR") && !typeof(IElrivioNonPersistentObject).IsAssignableFrom(i.ModelClass.TypeInfo.Type) &&
                    i is IModelLayoutLocking { LockLayout: false } && !handledListViewIds.Contains(i.Id) && !i.ModelClass.TypeInfo.FullName.StartsWith("VELTETOR.Enterprise.")).ToArray();
            // Unlike the detail view filter, the query above requires a non-null ModelClass and
            // does not exclude abstract types.
            foreach (var listView in standaloneListViews)
            {
                var viewDesigner = new ListViewDesigner(listView, null);
                // A standalone list view is only laid out and recorded when its designer accepts
                // it, so rejected views are missing from the count.
                if (viewDesigner.CanBeLayouted())
                {
                    viewDesigner.LayoutView();
                    handledListViewIds.Add(listView.Id);
                }
            }

            // A sorted snapshot taken after both passes; the button callback reads this list, not
            // the set.
            var listViewIds = handledListViewIds.ToList();
            listViewIds.Sort();

            // Example: 3 detail views and 5 recorded list views give "Detail View count: 3, List
            // View count: 5".
            var message = $"Success! Detail View count: {detailViewIds.Length}, List View count: {listViewIds.Count}";
            var alertInfo = new ElrivioAlertInfo("Layout Application", message);
            // The diagnostics button is offered only when at least one detail view was laid out,
            // even if list views were handled.
            if (detailViewIds.Length > 0)
            {
                alertInfo.Buttons.Add(new(
                    "Open detail info",
                    "Action_Open_Object",
                    () =>
                    {
                        // The text is built only when the button is pressed, from the arrays
                        // captured by the lambda.
                        var diagnostics = new StringBuilder();
                        diagnostics.AppendLine($"Layouted Detail Views ({detailViewIds.Length}):");
                        foreach (var detailViewId in detailViewIds)
                        {
                            diagnostics.AppendLine($" - {detailViewId}");
                        }
                        diagnostics.AppendLine($"Layouted List Views ({listViewIds.Count}):");
                        foreach (var listViewId in listViewIds)
                        {
                            diagnostics.AppendLine($" - {listViewId}");
                        }
                        IndependentMessageBox.Show(Application, diagnostics.ToString());
                    }
                ));
            }
            Application.ShowAlert(alertInfo);
        }

        public void UnlockNestedListViews()
        {
            // Filters differ from LayoutApplication: VELTETOR.Enterprise types and locked views
            // are included, and non-persistent types are recognised by BaseNonPersistentClass.
            var detailViews = Application.Model.Views.GetNodes<IModelDetailView>().
                Where(i => i is IModelObjectView && !i.ModelClass.TypeInfo.IsInterface && !i.ModelClass.TypeInfo.IsAbstract &&
                           i.ModelClass.TypeInfo.FullName.StartsWith("VELTETOR") && !typeof(BaseNonPersistentClass).IsAssignableFrom(i.ModelClass.TypeInfo.Type)).ToArray();
            var count = 0;
            foreach (var detailView in detailViews)
            {
                var viewDesigner = new DetailViewDesigner(detailView);
                var unlocked = viewDesigner.UnlockNestedListViews();
                // The total adds up the values returned by each designer, so the message reports
                // that sum, not the number of detail views visited.
                count += unlocked;
            }

            var message = $"Success! View count: {count}";
            var alertInfo = new ElrivioAlertInfo("Unlock Nested List Views", message);
            Application.ShowAlert(alertInfo);
        }
    }
}
