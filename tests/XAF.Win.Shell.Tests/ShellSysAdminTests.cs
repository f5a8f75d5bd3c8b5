using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model;
using DevExpress.XtraBars.Alerter;
using DevExpress.XtraEditors;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Templates;
using VELTETOR.Enterprise.Xaf.Win.Templates.Forms;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.LookAndFeel;
using VELTETOR.Enterprise.Xaf.Win.Code.ApplicationDesign;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using Xunit;
using ElrivioLogonParameters = VELTETOR.Enterprise.BusinessModelling.DomainComponents.ElrivioLogonParameters;
using PermissionPolicyUser = VELTETOR.Enterprise.BusinessModelling.PermissionPolicyUser;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    [Fact]
    public void Skin_actions_of_the_appearance_group_store_the_chosen_skin_in_the_model_and_apply_it()
    {
        RecreateDatabase();
        var skins = new List<string>();
        string? chosen = null, stored = null, configured = null;
        RunAs("sysadmin", app =>
        {
            var choose = app.MainWindow.GetController<ElrivioChooseSkinController>().ChooseSkinAction;
            skins.AddRange(choose.Items.Select(i => (string)i.Data));
            choose.DoExecute(choose.Items.Single(i => (string)i.Data == "WXI"));
            chosen = UserLookAndFeel.Default.ActiveSkinName;
            stored = ((IModelOptionsSkin)app.Model.Options).Skin;

            var configure = app.MainWindow.GetController<ElrivioConfigureSkinController>().ConfigureSkinAction;
            configure.DoExecute(configure.Items.Single(i => (string)i.Data == "Basic"));
            configured = UserLookAndFeel.Default.ActiveSkinName;
        });

        Assert.Equal(new[] { "Basic", "WXI" }, skins);
        Assert.Equal("WXI", chosen);
        Assert.Equal("WXI", stored);
        Assert.Equal("Basic", configured);
    }

    [Fact]
    public void Sysadmin_impersonates_a_user_from_the_user_list_and_the_application_logs_on_again_as_that_user()
    {
        RecreateDatabase();
        // the seeded users are not active; the sysadmin has activated admin
        Execute(database, "update \"PermissionPolicyUser\" set \"IsActive\" = true where \"UserName\" = 'admin'");
        string? before = null, after = null, disabledOnSelf = null;
        object? impersonation = null;
        RunAs("sysadmin", app =>
        {
            before = SecuritySystem.CurrentUserName;
            var view = app.CreateListView(typeof(PermissionPolicyUser), true);
            app.ShowViewStrategy.ShowView(new ShowViewParameters(view) { TargetWindow = TargetWindow.NewWindow }, new ShowViewSource(app.MainWindow, null));
            var users = app.ShowViewStrategy.Windows.Last();
            var action = users.GetController<PermissionPolicyUserSysadminViewController>().ImpersonateUserAction;
            var rows = ControlsOf((Control)users.View!.Control!).OfType<System.Windows.Forms.ListView>().Single();
            var list = ((DevExpress.ExpressApp.ListView)users.View).CollectionSource.List.Cast<PermissionPolicyUser>().ToList();

            // the sysadmin's own row: the action is refused with its reasons
            rows.Items[list.FindIndex(u => u.UserName == "sysadmin")].Selected = true;
            disabledOnSelf = string.Join("|", action.Enabled.GetKeys().Where(k => !action.Enabled[k]));
            rows.Items[list.FindIndex(u => u.UserName == "sysadmin")].Selected = false;

            rows.Items[list.FindIndex(u => u.UserName == "admin")].Selected = true;
            action.DoExecute();
        }, app =>
        {
            after = SecuritySystem.CurrentUserName;
            impersonation = ((ElrivioLogonParameters)app.Security.LogonParameters).Impersonation;
        });

        Assert.Equal("sysadmin", before);
        Assert.Equal("Disable message impersonate user action user not active|Disable message impersonate user action impersonating self|Disable message impersonate user action disabled on users", disabledOnSelf);
        Assert.Equal("admin", after);
        Assert.NotNull(impersonation);
    }

    [Fact]
    public void Sysadmin_tools_generate_tags_save_localizations_load_tooltips_and_lay_out_lock_and_test_a_view()
    {
        RecreateDatabase();
        var folder = Path.Combine(Path.GetTempPath(), "resx-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        var messages = new List<string>();
        string? translateRefused = null, tooltip = null, unlocked = null, wizard = null, errorReport = null, refreshTimes = null, columns = null, tips = null, columnsBefore = null, columnsAfter = null;
        bool layoutBefore = true, layoutAfter = false, lockedAfterLock = false, frozenAfterLock = false, lockedAfterUnlock = true;
        string? tabImage = null;
        bool? listedLayout = null;
        RunAs("sysadmin", app =>
        {
            var tools = app.MainWindow.GetController<SysAdminWinWindowController>();

            // tags: synchronized, then three test tags generated (the user types 3 into the generator's box)
            using (CloseWhenShown<Form>(box => messages.Add(MessageOf(box))))
                tools.TagsTestAction.DoExecute(tools.TagsTestAction.Items.Single(i => i.Id == "SynchronizeTags"));
            System.Windows.Forms.Timer? completed = null;
            using (CloseWhenShown<XtraForm>(box =>
            {
                ControlsOf(box).OfType<IntegerEdit>().Single().Text = "3";
                completed = CloseWhenShown<Form>(done => messages.Add(MessageOf(done)));
                ControlsOf(box).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            }))
                tools.TagsTestAction.DoExecute(tools.TagsTestAction.Items.Single(i => i.Id == "GenerateTags"));
            completed?.Dispose();

            // the nested list views are unlocked (an alert tells how many)
            tools.UnlockNestedListViewsAction.DoExecute();
            unlocked = Application.OpenForms.OfType<AlertForm>().Select(f => f.Text + ": " + ControlsOf(f).OfType<Label>().Single().Text).Last();

            // translating the application needs the AI translation service and another language: refused with both reasons
            translateRefused = string.Join("|", tools.TranslateApplicationAction.Enabled.GetKeys().Where(k => !tools.TranslateApplicationAction.Enabled[k]));

            // tooltips come from the members' ToolTip attributes
            var member = app.Model.BOModel.GetClass(typeof(VELTETOR.BOMES.Persistent.SqlReader)).FindMember("OutputCodeExample");
            member.ToolTip = null;
            tools.LoadTooltipsFromXpoAttributesAction.DoExecute();
            tooltip = member.ToolTip;

            // the localizations are saved as resx files into the folder the user picks
            using (CloseWhenShown<Form>(dialog =>
            {
                // the folder the user browses to (Mono's dialog form belongs to its folder browser)
                var browser = (FolderBrowserDialog)dialog.GetType().GetField("owner", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.GetValue(dialog);
                browser.SelectedPath = folder;
                dialog.DialogResult = DialogResult.OK;
            }))
                tools.ResxFilesAction.DoExecute(tools.ResxFilesAction.Items.Single(i => i.Id == "SaveLocalizations"));

            // a BOMES detail view: laid out, put into columns, given a tips group and tab images, locked and unlocked
            var frame = ShowDetailView<VELTETOR.BOMES.Persistent.ProcessingFlow>(app);
            var view = frame.GetController<SysAdminWinViewController>();
            var model = (IModelDetailView)frame.View!.Model;
            layoutBefore = new DetailViewDesigner(model).HasNewLayout();
            ((SimpleAction)view.Actions["LayoutCurrentDetailViewAction"]).DoExecute();
            layoutAfter = new DetailViewDesigner(model).HasNewLayout();
            var main = (IModelLayoutGroup)model.Layout.GetNode("Main").GetNode("Tab_Main");
            view.ColumnsDetailViewAction.DoExecute(view.ColumnsDetailViewAction.Items.Single(i => i.Id == "3"));
            columns = string.Join(",", main.Select(c => c.Id));
            view.CreateHowToDetailViewAction.DoExecute();
            IEnumerable<DevExpress.ExpressApp.Model.Core.ModelNode> Nodes(DevExpress.ExpressApp.Model.Core.ModelNode node) => node.Nodes.SelectMany(n => new[] { n }.Concat(Nodes(n)));
            tips = Nodes((DevExpress.ExpressApp.Model.Core.ModelNode)model.Layout).OfType<IModelLayoutGroup>().SingleOrDefault(g => g.Id == "HowTo_Group")?.Caption;
            main.ImageName = null;
            ((SimpleAction)view.Actions["SetTabImagesOfCurrentDetailViewAction"]).DoExecute();
            tabImage = main.ImageName;
            view.LockLayoutAction.DoExecute();
            lockedAfterLock = ((IModelLayoutLocking)model).LockLayout;
            frozenAfterLock = model.FreezeLayout;
            view.UnlockLayoutAction.DoExecute();
            lockedAfterUnlock = ((IModelLayoutLocking)model).LockLayout;
            // the detail views to lay out are listed with their layout state; the user closes the list
            using (CloseWhenShown<Form>(dialog => listedLayout = ((DevExpress.ExpressApp.ListView)app.ShowViewStrategy.Windows.Last().View!).CollectionSource.List
                .Cast<VELTETOR.Enterprise.BusinessModelling.DomainComponents.XafViewInfo>().SingleOrDefault(v => v.Name == model.Id)?.HasNewLayout))
                view.ShowDetailViewsToLayoutAction.DoExecute();

            // the refresh performance test shows the times of ten refreshes
            using (CloseWhenShown<DevExpress.ExpressApp.Win.Templates.PopupForm>(box => refreshTimes = ControlsOf(box).OfType<StringEdit>().First().Text))
                ((SimpleAction)view.Actions["ExecuteRefreshPerformanceTestAction"]).DoExecute();

            // the list of the same class is laid out: its columns get the designer's order
            var list = app.CreateListView(typeof(VELTETOR.BOMES.Persistent.ProcessingFlow), true);
            app.ShowViewStrategy.ShowView(new ShowViewParameters(list) { TargetWindow = TargetWindow.NewWindow }, new ShowViewSource(app.MainWindow, null));
            string Columns() => string.Join(",", list.Model.Columns.Where(c => c.Index >= 0).OrderBy(c => c.Index).Select(c => c.Id));
            columnsBefore = Columns();
            ((SimpleAction)app.ShowViewStrategy.Windows.Last().GetController<SysAdminWinViewController>().Actions["LayoutCurrentListViewAction"]).DoExecute();
            columnsAfter = Columns();

            // the startup wizard opens in a popup; the error report action throws for the error report to show
            wizard = ((PopupWindowShowAction)view.Actions["ShowStartupWizardAction"]).ShowPopupWindow().View.Id;
            errorReport = Assert.Throws<InvalidOperationException>(() => ((PopupWindowShowAction)view.Actions["ShowErrorReportAction"]).ShowPopupWindow()).Message;
        });

        Assert.Equal(new[] { "Tags were synchronized", "Tag generation was completed." }, messages);
        Assert.Equal("test_tag_0,test_tag_1,test_tag_2", Execute(database, "select string_agg(\"Name\", ',' order by \"Name\") from \"Tag\" where \"Name\" like 'test_tag_%'"));
        Assert.Equal("Unlock Nested List Views: Success! View count: 16", unlocked);
        Assert.Equal("The IElrivioXafApplication.GetTranslationOptions is not implemented in your XafApplication instance (or options are not initialized properly)!|Current localization aspect must not be 'default' or 'en'. Change language of your application.", translateRefused);
        Assert.StartsWith("This field displays a sample of how the code from SQL query will be transformed", tooltip);
        var resx = Path.Combine(folder, "GeneratedLocalization.resx");
        Assert.Contains("<data name=\"BM_ProcessingFlow\"", File.ReadAllText(resx));
        Assert.False(layoutBefore);
        Assert.True(layoutAfter);
        Assert.Equal("Column_0,Column_1,Column_2,Column_Last", columns);
        Assert.Equal("Tips", tips);
        Assert.Equal("BO_ProcessingFlow", tabImage);
        Assert.True(lockedAfterLock);
        Assert.True(frozenAfterLock);
        Assert.False(lockedAfterUnlock);
        Assert.True(listedLayout);
        Assert.Equal(10, refreshTimes!.Split('\n').Count(l => l.StartsWith("TEST ")));
        Assert.StartsWith("History,", columnsBefore);
        Assert.Equal("MonitoringBoard,ProcessingFlowInput,ProcessingFlowOutput,IsActive,IsLastProcessingCompleted,IsPullMethodSupported,IsPushMethodSupported,FlowType,LastProcessingDateFrom,LastProcessingDateTo,History,LastProcessingSavingFrequency,SourceGuid", columnsAfter);
        Assert.Equal("ElrivioStartupWizard_DetailView", wizard);
        Assert.Equal("Error occurred ...", errorReport);
        Directory.Delete(folder, true);
    }
}
