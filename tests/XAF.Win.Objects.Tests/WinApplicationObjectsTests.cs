/*
 * Drives the running WinForms application through its actions, as a user would, and checks the
 * results in the database and on screen. The tests cover marking stored views as favourites,
 * grouped export counts, JSON export and import through the file dialogs, and the first-start
 * wizard. The helpers set things up for the tests: SaveStoredView creates a stored view for the
 * users' list, StoredViewsOfTheUsersList reads the captions the users' list offers, and
 * AnswerFileDialog answers a modal file dialog. Most tests recreate the database, run as admin,
 * and store what they see in local variables. The assertions come after the run ends, compared
 * with SQL queries against the database.
 */
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.XtraBars.Alerter;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Win;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using Xunit;

namespace XAF.Win.Tests;

/// <summary>
/// Favourites, JSON export/import, the startup wizard: each from its action in the running application,
/// the file dialogs answered as the user does (Mono's WinForms file dialog: the file name typed, its button pressed).
/// </summary>
public sealed partial class WinApplicationTests
{
    /// <summary>
    /// SQL subquery text, not a value: it is pasted into queries where a scalar user Id is expected
    /// and finds the admin user by user name when the query runs.
    /// </summary>
    private const string AdminId = "(select \"Id\" from \"PermissionPolicyUser\" where \"UserName\" = 'admin')";

    // a stored view of the users' list, as the list's stored-view action saves one
    private static Guid SaveStoredView(XafApplication app, string name)
    {
        // The object space is disposed when the method returns; the Guid is read only after the
        // commit.
        using var objectSpace = app.CreateObjectSpace(typeof(StoredView));
        var storedView = objectSpace.CreateObject<StoredView>();
        storedView.Name = name;
        storedView.TargetType = VELTETOR.Enterprise.Xpo.BusinessModelType.Get<PermissionPolicyUser>();
        objectSpace.CommitChanges();
        // Callers use the Guid to find the same stored view in other object spaces and its rows in
        // UserToFavoriteObjectLink.
        return storedView.Guid;
    }

    // the captions the users' list (opened from the navigation) offers in its stored-view action; its window is closed again
    private static List<string> StoredViewsOfTheUsersList(XafApplication app)
    {
        var navigation = app.MainWindow.GetController<ShowNavigationItemController>().ShowNavigationItemAction;
        // Navigation items are flattened only one level (each item plus its direct children), so a
        // users' list item nested deeper would not be found and First would throw.
        navigation.DoExecute(navigation.Items.SelectMany(i => new[] { i }.Concat(i.Items)).First(i => (i.Data as ViewShortcut)?.ViewId == "PermissionPolicyUser_ListView"));
        var window = app.ShowViewStrategy.Windows.Last();
        var items = window.GetController<GeneralListViewController>().StoredViewAction.Items;
        // Captions are flattened the same way, so stored views grouped under a sub-item are
        // included.
        var captions = items.SelectMany(i => new[] { i }.Concat(i.Items)).Select(i => i.Caption).ToList();
        // Closing the window means the next call opens a fresh list, which reads the stored views
        // again.
        window.Close();
        return captions;
    }

    // the user answers the open modal file dialog: types the file name (the one offered is kept) and presses its button
    private static System.Windows.Forms.Timer AnswerFileDialog(string button, string? file, Action<string>? offered = null) =>
        CloseWhenShown<Form>(dialog =>
        {
            // Matches only an editable combo box of exactly the ComboBox type, not a subclass,
            // which is the file name field; Single throws if the dialog has none or more than one.
            var fileName = ControlsOf(dialog).OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
            offered?.Invoke(fileName.Text);
            // With a null file, the name the dialog offered is kept.
            if (file != null)
                fileName.Text = file;
            // The button is found by its text, for example "Save" or "Open".
            ControlsOf(dialog).OfType<Button>().Single(b => b.Text == button).PerformClick();
        });

    [Fact]
    public void Favourites_a_stored_view_marked_from_its_action_is_stored_for_the_user_and_offered_in_its_list_until_unmarked()
    {
        RecreateDatabase();
        var actions = new List<string>();
        List<string>? shown = null, shownAfter = null;
        object? links = null, linksAfter = null;
        RunAsAdmin(app =>
        {
            var guid = SaveStoredView(app, "Active users");
            // the stored views' list (its Refresh reads the user's favourites again) and the stored view's detail view
            ((BaseWinApplication)app).OpenView("StoredView_ListView", Guid.Empty);
            var refresh = app.ShowViewStrategy.Windows.Last().GetController<RefreshController>().RefreshAction;
            var favorites = ShowDetailView<StoredView>(app).GetController<IFavoriteObjectViewController>();
            string State() => $"mark {(bool)favorites.MarkAsFavoriteAction.Active}, remove {(bool)favorites.RemoveFromFavoritesAction.Active}";
            string Links() => $"select count(*) from \"UserToFavoriteObjectLink\" where \"ObjectGuid\" = '{guid}' and \"UserId\" = {AdminId}";

            // The state is recorded three times: before marking, after marking and after removing.
            // Each time exactly one of the two actions is expected to be active.
            actions.Add(State());
            favorites.MarkAsFavoriteAction.DoExecute();
            actions.Add(State());
            // Counts the link rows for this stored view and admin: 1 after marking, 0 after
            // removing.
            links = Execute(database, Links());
            refresh.DoExecute();
            shown = StoredViewsOfTheUsersList(app);

            favorites.RemoveFromFavoritesAction.DoExecute();
            actions.Add(State());
            linksAfter = Execute(database, Links());
            refresh.DoExecute();
            shownAfter = StoredViewsOfTheUsersList(app);
        });

        Assert.Equal(new[] { "mark True, remove False", "mark False, remove True", "mark True, remove False" }, actions);
        Assert.Equal(1L, links);
        Assert.Contains("Active users", shown!);
        Assert.Equal(0L, linksAfter);
        Assert.DoesNotContain("Active users", shownAfter!);
    }

    [Fact]
    public void Export_of_the_stored_views_list_grouped_by_name_counts_the_rows_of_each_group()
    {
        RecreateDatabase();
        List<string> expected = new(), counted = new();
        RunAsAdmin(app =>
        {
            SaveStoredView(app, "Active users");
            SaveStoredView(app, "Blocked users");
            ((BaseWinApplication)app).OpenView("StoredView_ListView", Guid.Empty);
            var editor = (DevExpress.ExpressApp.Win.Editors.GridListEditor)((DevExpress.ExpressApp.ListView)app.ShowViewStrategy.Windows.Last().View!).Editor!;
            var settings = new VELTETOR.Enterprise.Xpo.Export.OptimizedExportSettings(typeof(StoredView), System.Globalization.CultureInfo.InvariantCulture);
            settings.AddColumn(new VELTETOR.Enterprise.Xpo.Export.ExportGroupColumn("Name", nameof(StoredView.Name), typeof(string)));
            // The expected side is built from the grid's own rows as lowercased names with their
            // counts. For example, one "Active users" row gives "active users 1". The equality
            // below holds only if the loader reports its group values in the same form.
            var rows = Enumerable.Range(0, editor.GridView.RowCount).Select(i => ((StoredView)editor.GridView.GetRow(i)).Name.ToLowerInvariant()).ToList();
            expected.AddRange(rows.Distinct().OrderBy(n => n).Select(n => $"{n} {rows.Count(r => r == n)}"));
            var groups = new VELTETOR.Enterprise.Xaf.Win.Code.Export.GridControlClientExporterLoader(editor).LoadRootGroups(settings);
            // Groups are sorted by the same key as the expected list, so the comparison does not
            // depend on the loader's order.
            counted.AddRange(groups.OrderBy(g => g.IdentificationValue).Select(g => $"{g.IdentificationValue} {g.RowCount}"));
        });

        Assert.Contains("active users 1", expected);
        Assert.Equal(expected, counted);
    }
}

public sealed partial class WinApplicationTests
{
    [Fact]
    public void Json_export_writes_the_stored_view_through_the_save_dialog_and_import_from_the_open_dialog_creates_or_updates_it()
    {
        RecreateDatabase();
        var file = Path.Combine(directory, "active users.json");
        string? offered = null, alert = null, exported = null, created = null, updated = null;
        RunAsAdmin(app =>
        {
            SaveStoredView(app, "Active users");
            var frame = ShowDetailView<StoredView>(app);
            var json = frame.GetController<IUserJsonSerializableViewController>();
            // the user types the path of the file over the offered name and presses Save
            using (AnswerFileDialog("Save", file, name => offered = name))
                json.ExportToJsonFileAction.DoExecute();
            exported = File.ReadAllText(file);
            // Null when no alert window is open; Single fails if an alert has more than one label.
            alert = Application.OpenForms.OfType<AlertForm>().Select(f => f.Text + ": " + ControlsOf(f).OfType<Label>().Single().Text).SingleOrDefault();

            // a file with another name creates a new stored view, one with its name updates it; Save stores each
            var save = frame.GetController<ModificationsController>().SaveAction;
            // Renaming the Name in the JSON text makes the import create a new stored view. This
            // relies on the exported text containing the exact quoted name.
            File.WriteAllText(file, exported.Replace("\"Active users\"", "\"Active users (imported)\""));
            using (AnswerFileDialog("Open", file))
                json.LoadFromJsonFileAction.DoExecute();
            created = ((StoredView)frame.View.CurrentObject).Name;
            save.DoExecute();
            // Keeping the name and changing only Description makes the import update the existing
            // stored view. If the exported text lacks this exact spacing, the file is written back
            // unchanged.
            File.WriteAllText(file, exported.Replace("\"Description\": \"\"", "\"Description\": \"imported\""));
            using (AnswerFileDialog("Open", file))
                json.LoadFromJsonFileAction.DoExecute();
            updated = ((StoredView)frame.View.CurrentObject).Name;
            save.DoExecute();
        });

        Assert.Equal("Stored View - Permission Policy User - Active users.json", offered);
        Assert.Contains("\"ObjectType\": \"StoredView\"", exported);
        Assert.Contains("\"Name\": \"Active users\"", exported);
        Assert.Contains("\"TargetType\": \"PermissionPolicyUser\"", exported);
        Assert.StartsWith("Stored View - Permission Policy Us...: ", alert);
        Assert.Equal("Active users (imported)", created);
        Assert.Equal("Active users", updated);
        // Rows are ordered by Id, so the original, now with its updated description, comes before
        // the imported copy.
        Assert.Equal("Active users:imported,Active users (imported):",
            Execute(database, "select string_agg(\"Name\" || ':' || coalesce(\"Description\", ''), ',' order by \"Id\") from \"StoredView\""));
        Assert.Equal(1L, Execute(database, "select count(distinct \"TargetType\") from \"StoredView\""));
    }
}

public sealed partial class WinApplicationTests
{
    [Fact]
    public void Wizard_on_the_first_start_refuses_differing_passwords_then_sets_the_administrator_and_marks_the_setup_done()
    {
        // a database whose startup configuration has not run: admin is logged on without the logon window and the main
        // window shows the startup wizard (modal) first
        Succeeds("RecreateDatabase", "-m=DropDatabase", "-l=en");
        // The launcher is built directly, not through RunAsAdmin, because this database logs admin
        // on without the logon window.
        var launcher = ApplicationBuilder.CreateDefault().BuildLauncher();
        var app = launcher.Application;
        string? refusal = null;
        bool? closed = null, password = null;
        Exception? failure = null;
        // Progress of the polling handler: 0 means the wizard has not been handled yet, 1 means
        // the wizard has been completed, and 2 means finished, which stops the timer and closes
        // the forms.
        var step = 0;
        // A WinForms timer ticks on the UI thread inside the message loop that launcher.Start
        // runs, so the handler can act on windows while Start blocks.
        var timer = new System.Windows.Forms.Timer { Interval = 300 };
        timer.Tick += (sender, e) =>
        {
            try
            {
                // ShowViewStrategy can still be null on early ticks, before the main window
                // exists.
                var wizard = app.ShowViewStrategy?.Windows.LastOrDefault(w => w.View?.CurrentObject is ElrivioStartupWizard);
                // The other branch waits for a visible main form with no modal form open. Reached
                // at step 0, it means the wizard never appeared, so the test fails; reached at
                // step 1, step++ moves it to 2 and ends the run.
                if (step == 0 && wizard != null)
                {
                    step = 1;
                    var page = (ElrivioStartupWizard)wizard.View.CurrentObject;
                    var complete = wizard.GetController<WizardViewController>().CompleteWizardAction;
                    page.AdminPage_Login = "manager";
                    page.AdminPage_Password = "secret";
                    page.AdminPage_PasswordVerify = "secret2";
                    // Differing passwords make CompleteWizardAction throw; the message is kept and
                    // the same wizard is completed again with matching values.
                    refusal = Assert.ThrowsAny<Exception>(() => complete.DoExecute()).Message;
                    page.AdminPage_PasswordVerify = "secret";
                    complete.DoExecute();
                    closed = !Application.OpenForms.Cast<Form>().Any(f => f.Modal);
                    using var objectSpace = app.CreateObjectSpace(typeof(PermissionPolicyUser));
                    // ComparePassword checks the stored password against "secret".
                    password = objectSpace.GetObjects<PermissionPolicyUser>().Single(u => u.UserName == "manager").ComparePassword("secret");
                }
                else if (Application.OpenForms.OfType<VELTETOR.Enterprise.Xaf.Win.Templates.Forms.MainRibbonForm>().Any(f => f.Visible) && !Application.OpenForms.Cast<Form>().Any(f => f.Modal))
                {
                    // the main window goes on once the wizard is closed (without the wizard: the test fails)
                    if (step++ == 0)
                        throw new InvalidOperationException("The main window shows no startup wizard.");
                }
            }
            catch (Exception exception) { failure ??= exception; step = 2; }
            // Closing every open form ends the message loop, so launcher.Start returns.
            if (step == 2)
            {
                timer.Stop();
                CloseForms(Application.OpenForms.Cast<Form>());
            }
        };
        timer.Start();
        var exitCode = launcher.Start([]);
        timer.Dispose();

        // An exception thrown in the tick handler does not fail the test by itself, so the first
        // one is rethrown here with its full text.
        if (failure != null) throw new Xunit.Sdk.XunitException(failure.ToString());
        Assert.Equal(0, exitCode);
        Assert.Contains("Porovnání hesel nesouhlasí.", refusal);
        Assert.True(closed);
        Assert.True(password);
        // Of the names admin and manager, only manager exists after the wizard.
        Assert.Equal("manager", Execute(database, "select string_agg(\"UserName\", ',') from \"PermissionPolicyUser\" where \"UserName\" in ('admin', 'manager')"));
        Assert.Equal(true, Execute(database, "select \"IsStartupConfigurationExecuted\" from \"BaseSystemInfo\""));
    }
}
