/*
 * Tests the Windows editors and views. Most tests recreate the database, run inside RunAsAdmin and
 * drive controls the way a user would. Inside the callback they keep values in locals, which the
 * assertions check afterwards. Dialogs are handled by CloseWhenShown callbacks, which pick a row
 * and accept while the triggering action still runs. Two tests build controls directly, with no
 * application.
 */
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraEditors;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xaf.Win.Editors.CodeEditor;
using VELTETOR.Enterprise.Xaf.Win.Editors.Lookup;
using Xunit;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    // the property editor of the member in the detail view of the window
    private static PropertyEditor EditorOf(Frame window, string member) => ((DetailView)window.View!).GetItems<PropertyEditor>().Single(i => i.Id == member);

    [Fact]
    public void The_code_cron_and_lookup_editors_set_their_values_as_the_user_picks_them_and_the_detail_views_save_them()
    {
        RecreateDatabase();
        // the seeded links of jobs to triggers are system objects, which no user may change: here they are the user's own
        Execute(database, "update \"TaskJobToTriggerLink\" set \"IsSystemObject\" = false");
        // one job without its link to the trigger, for another link to take
        var free = (int)Execute(database, "delete from \"TaskJobToTriggerLink\" where \"Id\" = (select max(\"Id\") from \"TaskJobToTriggerLink\") returning \"Job\"")!;
        string? template = null;
        int? job = null;
        // Each entry names what opened, in the order the first assertion expects: the code
        // editor's classes and syntax, then the cron dialog's view id, then the lookup popup's
        // view id.
        var editors = new List<string>();
        RunAsAdmin(app =>
        {
            // a new scheduled script: its source typed into the code editor, its cron expression chosen by the cron
            // editor's button from the templates' dialog
            var list = ShowListView(app, "Script_ListView");
            // Executing the new-object action with a Script item opens the new script's detail
            // view, which the next line takes as the last open window.
            list.GetController<NewObjectViewController>().NewObjectAction.DoExecute(new ChoiceActionItem("Script", typeof(Script)));
            var window = app.ShowViewStrategy.Windows.Last();
            ((BaseEdit)EditorOf(window, "Code").Control!).EditValue = "NIGHTLY";
            ((BaseEdit)EditorOf(window, "Name").Control!).EditValue = "Nightly";
            ((BaseEdit)EditorOf(window, "ScriptEvent").Control!).EditValue = ScriptEvent.QuartzJob;
            ((BaseEdit)EditorOf(window, "IsEnabled").Control!).EditValue = false;
            var code = EditorOf(window, "SourceCode");
            // Records the editor class, the control class and the syntax setting as one string,
            // the first entry the assertion expects.
            editors.Add($"{code.GetType().Name}:{code.Control!.GetType().Name}:{((CodeEdit)code.Control).CodeStyntax}");
            ((CodeEdit)code.Control).Text = "return 42;";

            var cron = (CronExpressionTemplatePropertyEditor)EditorOf(window, "CronExpression");
            var button = (ButtonEdit)cron.Control!;
            // The callback runs against the templates' dialog that the Open button's click shows.
            // It selects the first row, keeps that template's cron expression and accepts.
            using (CloseWhenShown<Form>(form =>
            {
                var dialog = app.ShowViewStrategy.Windows.Last(w => w.Template == form);
                editors.Add(dialog.View!.Id);
                ClickRow((DevExpress.ExpressApp.ListView)dialog.View, 0);
                template = ((CronExpressionTemplate)dialog.View.CurrentObject).CronExpression;
                dialog.GetController<DialogController>().AcceptAction.DoExecute();
            }))
                button.PerformClick(button.Properties.Buttons.Cast<DevExpress.XtraEditors.Controls.EditorButton>().Single(b => b.Caption == "Open"));
            // Saving commits the script, so the SQL count after RunAsAdmin can find it with the
            // accepted expression.
            window.GetController<ModificationsController>().SaveAction.DoExecute();

            // the job of a job's trigger link chosen from the lookup editor's drop-down list
            var link = ShowDetailView<TaskJobToTriggerLink>(app);
            var lookup = (ElrivioLookupEdit)EditorOf(link, "Job").Control!;
            lookup.ShowPopup();
            var popup = (DevExpress.ExpressApp.ListView)((LookupEditPopupForm)lookup.PopupForm).ListView;
            editors.Add(popup.Id);
            // The free job's row index is looked up in the popup's own list, so the click selects
            // that job wherever the list places it.
            ClickRow(popup, popup.CollectionSource.List.Cast<TaskJob>().ToList().FindIndex(j => j.Id == free));
            // The job is read back from the editor's value, so the assertion checks what the pick
            // itself set.
            job = ((TaskJob)lookup.EditValue).Id;
            link.GetController<ModificationsController>().SaveAction.DoExecute();
        });

        Assert.Equal(new[] { "CodePropertyEditor:CodeEdit:Csharp", "CronExpressionTemplate_LookupListView", "TaskJob_LookupListView" }, editors);
        Assert.NotNull(template);
        // Exactly one script row must carry the typed code, the source and the expression captured
        // from the dialog.
        Assert.Equal(1L, Execute(database, $"select count(*) from \"Script\" where \"Code\" = 'NIGHTLY' and \"SourceCode\" = 'return 42;' and \"CronExpression\" = '{template}'"));
        Assert.Equal(free, job);
        // Counts links to the free job in the database, so the pick must also have been saved, not
        // only set in the editor.
        Assert.Equal(1L, Execute(database, $"select count(*) from \"TaskJobToTriggerLink\" where \"Job\" = {free}"));
    }

    [Fact]
    public void The_cron_owner_action_takes_the_accepted_template_and_custom_property_schemas_stay_hidden_without_their_module()
    {
        RecreateDatabase();
        CronExpressionTemplate? template = null;
        ScheduledNotificationTemplate? notification = null;
        List<string?> listed = new();
        RunAsAdmin(app =>
        {
            // a new scheduled notification's cron expression and description from the template the user accepts
            var objectSpace = app.CreateObjectSpace(typeof(ScheduledNotificationTemplate));
            notification = objectSpace.CreateObject<ScheduledNotificationTemplate>();
            // The detail view opens in a new window with the main window as its source, so the
            // last window is the frame whose controller owns the cron action.
            app.ShowViewStrategy.ShowView(new ShowViewParameters(app.CreateDetailView(objectSpace, notification)) { TargetWindow = TargetWindow.NewWindow }, new ShowViewSource(app.MainWindow, null));
            var window = app.ShowViewStrategy.Windows.Last();
            using (CloseWhenShown<Form>(form =>
            {
                var dialog = app.ShowViewStrategy.Windows.Last(w => w.Template == form);
                // Row 1 is the second template in the dialog's list; its object is kept to compare
                // with what the action writes.
                ClickRow((DevExpress.ExpressApp.ListView)dialog.View!, 1);
                template = (CronExpressionTemplate)dialog.View!.CurrentObject;
                dialog.GetController<DialogController>().AcceptAction.DoExecute();
            }))
                window.GetController<VELTETOR.Enterprise.Xaf.Win.Controllers.CronExpressionOwnerViewController>().ChangeCronExpressionAction.DoExecute();

            // the custom property schemas (and their load action) are hidden while the custom properties module is
            // inactive, as no activator of the application turns it on
            var navigation = app.MainWindow!.GetController<ShowNavigationItemController>().ShowNavigationItemAction;
            // Flattens the navigation two levels deep, each top item and its direct children, into
            // view ids; items without a view shortcut give null.
            listed = navigation.Items.SelectMany(i => new[] { i }.Concat(i.Items)).Select(i => (i.Data as ViewShortcut)?.ViewId).ToList();
        });

        Assert.Equal(template!.CronExpression, notification!.CronExpression);
        // The action is expected to copy the template's Name into CronDescription, beside its
        // expression into CronExpression.
        Assert.Equal(template.Name, notification.CronDescription);
        Assert.Contains("TaskJob_ListView", listed);
        Assert.DoesNotContain("CustomPropertySchema_ListView", listed);
    }

    [Fact]
    public void The_image_selection_form_shows_the_view_style_picked_from_its_combo()
    {
        using var form = new VELTETOR.Enterprise.Xaf.Win.Editors.Image.Controls.SelectImageForm();
        // Comparing the exact type leaves out any class derived from ComboBoxEdit, so Single finds
        // the one plain combo among the form's controls.
        var combo = ControlsOf(form).OfType<ComboBoxEdit>().Single(c => c.GetType() == typeof(ComboBoxEdit));
        combo.SelectedItem = combo.Properties.Items[3];
        var view = (DevExpress.XtraGrid.Views.WinExplorer.WinExplorerView)ControlsOf(form).OfType<DevExpress.XtraGrid.GridControl>().Single().MainView;
        Assert.Equal(DevExpress.XtraGrid.Views.WinExplorer.WinExplorerViewStyle.ExtraLarge, view.OptionsView.Style);
    }

    [Fact]
    public void A_letters_only_name_refuses_a_typed_digit()
    {
        RecreateDatabase();
        bool refused = false;
        RunAsAdmin(app =>
        {
            ((VELTETOR.Enterprise.Xaf.ApplicationModelSettings.MemberSettings.IModelStringMember)app.Model.BOModel.GetClass(typeof(OrganizationUnit)).FindMember("Name")).StringEditorMode = VELTETOR.Enterprise.Xaf.Editors.StringPropertyEditorMode.LettersOnly;
            var objectSpace = app.CreateObjectSpace(typeof(OrganizationUnit));
            var editor = app.CreateDetailView(objectSpace, objectSpace.CreateObject<OrganizationUnit>()).GetItems<PropertyEditor>().Single(i => i.Id == "Name");
            editor.CreateControl();
            // the user types '1' into the name
            var key = new KeyPressEventArgs('1');
            // OnKeyPress is protected, so it is called through reflection to raise KeyPress as
            // typing would; a refusing handler sets Handled to true.
            typeof(Control).GetMethod("OnKeyPress", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.Invoke(editor.Control, new object[] { key });
            refused = key.Handled;
        });

        Assert.True(refused);
    }

    [Fact]
    public void The_time_editor_shows_24_seconds_as_24_seconds_not_as_a_full_day()
    {
        RecreateDatabase();
        object? shown = null;
        RunAsAdmin(app =>
        {
            var item = (IModelPropertyEditor)((IModelDetailView)app.Model.Views["SqlReader_DetailView"]).Items["Timeout"];
            // The model's editor type for Timeout is swapped before the view is built, so the time
            // editor is the one created.
            item.PropertyEditorType = typeof(VELTETOR.Enterprise.Xaf.Win.Editors.TimeEditor.TimeEditPropertyEditor);
            var objectSpace = app.CreateObjectSpace(typeof(SqlReader));
            var reader = objectSpace.CreateObject<SqlReader>();
            reader.Timeout = 24;
            var editor = app.CreateDetailView(objectSpace, reader).GetItems<PropertyEditor>().Single(i => i.Id == "Timeout");
            editor.CreateControl();
            shown = editor.ControlValue;
        });

        // Read as 24 hours, the value would move a whole day and TimeOfDay would be zero; read as
        // seconds it is 00:00:24.
        Assert.Equal(TimeSpan.FromSeconds(24), ((DateTime)shown!).TimeOfDay);
    }

    [Fact]
    public void A_copied_file_that_is_no_image_is_not_pasted_and_an_upper_case_svg_file_is()
    {
        var folder = Path.Combine(Path.GetTempPath(), "vt_paste_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        // The file has a .png name but text content; the first assertion expects the paste to be
        // refused anyway.
        var notImage = Path.Combine(folder, "note.png");
        File.WriteAllText(notImage, "no image");
        var svg = Path.Combine(folder, "LOGO.SVG");
        File.WriteAllText(svg, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"4\" height=\"4\"/>");
        using var edit = new VELTETOR.Enterprise.Xaf.Win.Editors.Image.ElrivioPictureEdit();
        // the user presses Ctrl+V with each file copied
        void Paste(string file)
        {
            Clipboard.SetFileDropList(new System.Collections.Specialized.StringCollection { file });
            // OnKeyDown is protected and is invoked by reflection with Control+V, as pressing
            // those keys would raise KeyDown.
            typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.Invoke(edit, new object[] { new KeyEventArgs(Keys.Control | Keys.V) });
        }

        Paste(notImage);
        Assert.Null(edit.EditValue);
        Paste(svg);
        Assert.IsType<DevExpress.Utils.Svg.SvgImage>(edit.EditValue);
    }
}
