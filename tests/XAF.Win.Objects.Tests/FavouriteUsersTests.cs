using System.Windows.Forms;
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using Xunit;

namespace XAF.Win.Tests;

/// <summary>
/// Favourites of other users: a stored view is made a favourite of another user and taken from it from
/// the stored views' list, the list's favourite column is shown and hidden and its favourites' management view switched
/// on and off, in which users are linked to the stored view shown beside the list and unlinked from it, each from its action.
/// </summary>
public sealed partial class WinApplicationTests
{
    // the user clicks the rows of the objects in the list's grid
    private static void SelectRows(Frame frame, params object[] objects)
    {
        var listView = (DevExpress.ExpressApp.ListView)frame.View!;
        var rows = ControlsOf((Control)listView.Editor!.Control!).OfType<System.Windows.Forms.ListView>().Single();
        foreach (var obj in objects)
            rows.Items[listView.CollectionSource.List.IndexOf(obj)].Selected = true;
    }

    // the users' chooser (its window's list): the user sees its users, moves to the named one and accepts
    private static void ChooseUser(DevExpress.ExpressApp.Actions.PopupWindowShowAction action, string userName, List<string> offered)
    {
        var popup = action.ShowPopupWindow();
        var users = ((DevExpress.ExpressApp.ListView)popup.View!).CollectionSource.List.Cast<PermissionPolicyUser>().ToList();
        offered.AddRange(users.Select(u => u.UserName));
        popup.View.CreateControls();
        ((DevExpress.ExpressApp.ListView)popup.View).Editor!.FocusedObject = users.Single(u => u.UserName == userName);
        action.DoExecute(popup);
    }

    [Fact]
    public void Favourite_users_assigned_and_removed_from_the_stored_views_list_its_favourite_column_shown_and_hidden_and_its_management_view_switched_users_linked_and_unlinked()
    {
        RecreateDatabase();
        List<string> columns = new(), management = new();
        List<string> offered = new(), offeredForRemoval = new(), offeredForLink = new();
        object? assigned = null, removed = null, linked = null, unlinked = null;
        RunAsAdmin(app =>
        {
            var guid = SaveStoredView(app, "Active users");
            Window OpenList()
            {
                app.ShowViewStrategy.ShowView(new ShowViewParameters(app.CreateListView(typeof(StoredView), true)) { TargetWindow = TargetWindow.NewWindow }, new ShowViewSource(app.MainWindow, null));
                return app.ShowViewStrategy.Windows.Last();
            }
            bool HasColumn(Frame list) => list.View!.Control is DevExpress.XtraGrid.GridControl { MainView: DevExpress.XtraGrid.Views.Grid.GridView grid } && grid.Columns[IFavoriteObjectViewController.FAVORITE_COLUMN_FIELDNAME] != null;
            var frame = OpenList();
            var favorites = frame.GetController<IFavoriteObjectViewController>();
            string Column(Frame list) => $"show {(bool)favorites.ShowFavoriteColumnAction.Active}, hide {(bool)favorites.HideFavoriteColumnAction.Active}, column {HasColumn(list)}";
            string Links() => $"select string_agg(u.\"UserName\", ',' order by u.\"UserName\") from \"UserToFavoriteObjectLink\" l join \"PermissionPolicyUser\" u on u.\"Id\" = l.\"UserId\" where l.\"ObjectGuid\" = '{guid}'";

            // the favourite column: shown in the list by default, then hidden and shown again (seen in a list opened afterwards)
            columns.Add(Column(frame));
            foreach (var action in new[] { favorites.HideFavoriteColumnAction, favorites.ShowFavoriteColumnAction })
            {
                action.DoExecute();
                var reopened = OpenList();
                columns.Add(Column(reopened));
                reopened.Close();
            }

            // the favourites' management: the list switched to list and detail mode (its management detail view), then back
            favorites.FavoriteManagementViewAction.DoExecute();
            management.Add($"{((DevExpress.ExpressApp.ListView)frame.View!).Model.MasterDetailMode} {favorites.FavoriteManagementViewAction.ImageName}");

            // in it the user picks the stored view, links sysadmin to it in the users' list of the detail view beside it
            // (choosing sysadmin among the users), then selects sysadmin there and unlinks it (answering yes)
            SelectRows(frame, frame.View!.ObjectSpace.GetObjects<StoredView>().Single(v => v.Guid == guid));
            var users = ((DevExpress.ExpressApp.ListView)frame.View).EditView!.GetItems<DevExpress.ExpressApp.Editors.ListPropertyEditor>().Single(e => e.PropertyName == StoredView.FavoriteForUsersPropertyName).Frame!;
            var links = users.GetController<PermissionPolicyUserWinViewController>();
            ChooseUser(links.LinkFavoriteUserAction, "sysadmin", offeredForLink);
            linked = Execute(database, Links());
            SelectRows(users, ((DevExpress.ExpressApp.ListView)users.View!).CollectionSource.List.Cast<PermissionPolicyUser>().Single(u => u.UserName == "sysadmin"));
            using (CloseWhenShown<Form>(form => form.DialogResult = DialogResult.Yes))
                links.UnlinkFavoriteUserAction.DoExecute();
            unlinked = Execute(database, Links());
            favorites.FavoriteManagementViewAction.DoExecute();
            management.Add($"{((DevExpress.ExpressApp.ListView)frame.View!).Model.MasterDetailMode} {favorites.FavoriteManagementViewAction.ImageName}");

            // the stored view made a favourite of sysadmin: the user picks sysadmin among the users
            SelectRows(frame, frame.View!.ObjectSpace.GetObjects<StoredView>().Single(v => v.Guid == guid));
            ChooseUser(favorites.AssignFavoriteUsersAction, "sysadmin", offered);
            assigned = Execute(database, Links());

            // and taken from sysadmin again: the chooser offers only the users it is a favourite of
            SelectRows(frame, frame.View!.ObjectSpace.GetObjects<StoredView>().Single(v => v.Guid == guid));
            ChooseUser(favorites.RemoveFavoriteUsersAction, "sysadmin", offeredForRemoval);
            removed = Execute(database, Links());
        });

        Assert.Equal(new[] { "show False, hide True, column True", "show True, hide False, column False", "show False, hide True, column True" }, columns);
        Assert.Equal(new[] { "ListViewAndDetailView Action_FavoriteManagementView;Yellow", "ListViewOnly Action_FavoriteManagementView;Black" }, management);
        Assert.Contains("admin", offeredForLink);
        Assert.Equal("sysadmin", linked);
        Assert.Equal(DBNull.Value, unlinked);
        Assert.Contains("admin", offered);
        Assert.Equal("sysadmin", assigned);
        Assert.Equal(new[] { "sysadmin" }, offeredForRemoval);
        Assert.Equal(DBNull.Value, removed);
    }

    [Fact]
    public void Favourite_column_keeps_its_values_when_the_stored_views_list_is_set_again_in_its_window()
    {
        RecreateDatabase();
        List<int> handlers = new();
        RunAsAdmin(app =>
        {
            app.ShowViewStrategy.ShowView(new ShowViewParameters(app.CreateListView(typeof(StoredView), true)) { TargetWindow = TargetWindow.NewWindow }, new ShowViewSource(app.MainWindow, null));
            var frame = app.ShowViewStrategy.Windows.Last();
            var favorites = frame.GetController<IFavoriteObjectViewController>();
            var grid = (DevExpress.XtraGrid.Views.Grid.GridView)((DevExpress.XtraGrid.GridControl)frame.View!.Control!).MainView;
            // the controller's handlers that compute the favourite column's values
            var field = typeof(DevExpress.XtraGrid.Views.Grid.GridView).GetField(nameof(grid.CustomUnboundColumnData), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!;
            int Handlers() => ((Delegate?)field.GetValue(grid))?.GetInvocationList().Count(d => d.Target == favorites) ?? 0;
            handlers.Add(Handlers());
            frame.RecreateFrameView();
            handlers.Add(Handlers());
        });

        Assert.Equal(new[] { 1, 1 }, handlers);
    }
}
