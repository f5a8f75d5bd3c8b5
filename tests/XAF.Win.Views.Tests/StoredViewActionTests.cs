/*
 * Creates two stored views of task jobs, marks one as the user's favourite and commits both. It
 * then runs the favourites item of the task job list's stored-view action and reads the rows of
 * the popup it opens. Each row becomes its name plus its IsFavorite flag. The rows are sorted so
 * the comparison does not depend on list order. The dialog is left without accepting.
 */
using System.Windows.Forms;
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using Xunit;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    [Fact]
    public void The_stored_view_action_s_favourites_popup_marks_only_the_stored_views_that_are_the_user_s_favourites()
    {
        RecreateDatabase();
        var favourites = new List<string>();
        RunAsAdmin(app =>
        {
            // two stored views of the task jobs' list that the user sees, only the first a favourite of the user
            using (var objectSpace = app.CreateObjectSpace(typeof(StoredView)))
            {
                foreach (var name in new[] { "Favourite jobs", "Other jobs" })
                {
                    var storedView = objectSpace.CreateObject<StoredView>();
                    storedView.Name = name;
                    storedView.TargetType = VELTETOR.Enterprise.Xpo.BusinessModelType.Get<TaskJob>();
                    if (name == "Favourite jobs")
                        FavoriteObjectManager.UpdateFavorite(storedView, true);
                }
                objectSpace.CommitChanges();
            }

            // the favourites' item of the list's stored-view action: its popup has a row for each, closed unchanged
            var action = ShowListView(app, "TaskJob_ListView").GetController<GeneralListViewController>().StoredViewAction;
            using (CloseWhenShown<Form>(form =>
            {
                var dialog = app.ShowViewStrategy.Windows.Last(w => w.Template == form);
                favourites.AddRange(((DevExpress.ExpressApp.ListView)dialog.View!).CollectionSource.List.Cast<StoredFavoriteObject>().Select(f => $"{f.Name} {f.IsFavorite}").OrderBy(f => f));
            }))
                action.DoExecute(action.Items.First(i => i.Id == "Action_Favorite"));
        });

        // After sorting, the favourite's line comes first; True and False are the bool's string
        // forms.
        Assert.Equal(new[] { "Favourite jobs True", "Other jobs False" }, favourites);
    }
}
