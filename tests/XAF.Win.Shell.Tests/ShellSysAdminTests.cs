/*
 * Exercises the system administrator tools of the Windows shell for a logged-on user: choosing a
 * skin, impersonating another user, and a long chain of model and layout tools. Each test
 * recreates the database, runs its steps inside RunAs callbacks and only records values there into
 * captured locals; the assertions run after the session has ended. Modal dialogs raised by an
 * action are answered by handlers armed with CloseWhenShown before the action runs. When a second
 * dialog follows the first, its handler is armed from inside the first, because that dialog
 * appears only after the first is answered.
 */
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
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
            // The item Data values are skin names; the assertion later expects exactly Basic then
            // WXI, in this order.
            skins.AddRange(choose.Items.Select(i => (string)i.Data));
            choose.DoExecute(choose.Items.Single(i => (string)i.Data == "WXI"));
            chosen = UserLookAndFeel.Default.ActiveSkinName;
            // The chosen skin is read twice, from the active look and feel and from the model
            // option, so both the applied value and the stored value are checked.
            stored = ((IModelOptionsSkin)app.Model.Options).Skin;

            var configure = app.MainWindow.GetController<ElrivioConfigureSkinController>().ConfigureSkinAction;
            // Configuring Basic after choosing WXI must change the active skin again.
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
        // The first callback runs in the sysadmin session; the second reads the session that
        // exists after the impersonation action has run.
        RunAs("sysadmin", app =>
        {
            before = SecuritySystem.CurrentUserName;
            var view = app.CreateListView(typeof(PermissionPolicyUser), true);
            app.ShowViewStrategy.ShowView(new ShowViewParameters(view) { TargetWindow = TargetWindow.NewWindow }, new ShowViewSource(app.MainWindow, null));
            var users = app.ShowViewStrategy.Windows.Last();
            var action = users.GetController<PermissionPolicyUserSysadminViewController>().ImpersonateUserAction;
            // Rows of the list control are selected by the user's position in the collection
            // source, so this relies on both having the same order.
            var rows = ControlsOf((Control)users.View!.Control!).OfType<System.Windows.Forms.ListView>().Single();
            var list = ((DevExpress.ExpressApp.ListView)users.View).CollectionSource.List.Cast<PermissionPolicyUser>().ToList();

            // the sysadmin's own row: the action is refused with its reasons
            rows.Items[list.FindIndex(u => u.UserName == "sysadmin")].Selected = true;
            // Only keys whose value is false are joined, which gives the reasons the action is
            // disabled, in the order the keys are returned.
            disabledOnSelf = string.Join("|", action.Enabled.GetKeys().Where(k => !action.Enabled[k]));
            // Deselecting the sysadmin row first leaves only the admin row selected when the
            // action runs.
            rows.Items[list.FindIndex(u => u.UserName == "sysadmin")].Selected = false;

            rows.Items[list.FindIndex(u => u.UserName == "admin")].Selected = true;
            action.DoExecute();
        }, app =>
        {
            after = SecuritySystem.CurrentUserName;
            // The new logon parameters must carry an impersonation value once the application has
            // logged on as admin.
            impersonation = ((ElrivioLogonParameters)app.Security.LogonParameters).Impersonation;
        });

        Assert.Equal("sysadmin", before);
        Assert.Equal("Disable message impersonate user action user not active|Disable message impersonate user action impersonating self|Disable message impersonate user action disabled on users", disabledOnSelf);
        Assert.Equal("admin", after);
        Assert.NotNull(impersonation);
    }

    [Fact]
    public void Sysadmin_tools_generate_tags_save_and_load_localizations_load_tooltips_and_lay_out_lock_and_test_a_view()
    {
        RecreateDatabase();
        // A new folder name for each run keeps the resx output apart from other runs; the folder
        // is deleted recursively at the end.
        var folder = Path.Combine(Path.GetTempPath(), "resx-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        var messages = new List<string>();
        string? translateRefused = null, tooltip = null, unlocked = null, wizard = null, errorReport = null, refreshTimes = null, columns = null, tips = null, columnsBefore = null, columnsAfter = null;
        bool layoutBefore = true, layoutAfter = false, lockedAfterLock = false, frozenAfterLock = false, lockedAfterUnlock = true;
        string? tabImage = null, ruleLoaded = null, tabs = null, tabsRefused = null, translateViewRefused = null, infoGroup = null, hasColumnsBefore = null, hasColumnsAfter = null;
        var alerts = new List<string>();
        var tabImagesMessages = new List<string>();
        bool? listedLayout = null;
        bool readerLayoutBefore = true, readerLayoutAfter = false;
        string? containers = null, layoutApplication = null, printInContextMenu = null;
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
                // The completion message appears only after OK is clicked, so its handler is armed
                // here first; the returned timer is disposed once the action returns.
                completed = CloseWhenShown<Form>(done => messages.Add(MessageOf(done)));
                ControlsOf(box).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            }))
                tools.TagsTestAction.DoExecute(tools.TagsTestAction.Items.Single(i => i.Id == "GenerateTags"));
            completed?.Dispose();

            // the nested list views are unlocked (an alert tells how many)
            tools.UnlockNestedListViewsAction.DoExecute();
            // Last takes the most recent alert, which is the one raised by the unlock action.
            unlocked = Application.OpenForms.OfType<AlertForm>().Select(f => f.Text + ": " + ControlsOf(f).OfType<Label>().Single().Text).Last();

            // translating the application needs the AI translation service and another language: refused with both reasons
            translateRefused = string.Join("|", tools.TranslateApplicationAction.Enabled.GetKeys().Where(k => !tools.TranslateApplicationAction.Enabled[k]));

            // tooltips come from the members' ToolTip attributes
            var member = app.Model.BOModel.GetClass(typeof(VELTETOR.BOMES.Persistent.SqlReader)).FindMember("OutputCodeExample");
            // Clearing the tooltip first makes sure the value read afterwards was set by the load
            // action.
            member.ToolTip = null;
            tools.LoadTooltipsFromXpoAttributesAction.DoExecute();
            tooltip = member.ToolTip;

            // the localizations are saved as resx files into the folder the user picks
            using (CloseWhenShown<Form>(dialog =>
            {
                // the folder the user browses to (Mono's dialog form belongs to its folder browser)
                var browser = (FolderBrowserDialog)dialog.GetType().GetField("owner", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.GetValue(dialog);
                // Setting the path on the browser and the OK result on its form answers the dialog
                // as if the user had picked the temp folder.
                browser.SelectedPath = folder;
                dialog.DialogResult = DialogResult.OK;
            }))
                tools.ResxFilesAction.DoExecute(tools.ResxFilesAction.Items.Single(i => i.Id == "SaveLocalizations"));

            // and loaded again from the file the user opens: a changed rule message gets the saved one back
            var rule = ((IElrivioModelClass)app.Model.BOModel.GetClass(typeof(VELTETOR.BOMES.Persistent.ExchangeRate))).ValidationRules
                .Cast<DevExpress.ExpressApp.Model.Core.ModelNode>().Single(r => r.Id == "VR_ExchangeRate_SourceCurrency_RequiredField");
            ((VELTETOR.Enterprise.Xaf.ApplicationModelSettings.Validation.IModelValidationRule)rule).MessageTemplate = "changed";
            using (CloseWhenShown<Form>(dialog =>
            {
                // The exact type and the DropDown style single out the editable file name box
                // among the dialog's combo boxes.
                ControlsOf(dialog).OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = Path.Combine(folder, "GeneratedLocalization.resx");
                // Mnemonic ampersands are stripped before the button text is compared.
                ControlsOf(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
            }))
                tools.ResxFilesAction.DoExecute(tools.ResxFilesAction.Items.Single(i => i.Id == "LoadLocalizations"));
            // The rule's message was set to "changed" before loading, so getting the saved message
            // back proves the load replaced it.
            ruleLoaded = ((VELTETOR.Enterprise.Xaf.ApplicationModelSettings.Validation.IModelValidationRule)rule).MessageTemplate;

            // a BOMES detail view: laid out, put into columns, given a tips group and tab images, locked and unlocked
            var frame = ShowDetailView<VELTETOR.BOMES.Persistent.ProcessingFlow>(app);
            var view = frame.GetController<SysAdminWinViewController>();
            var model = (IModelDetailView)frame.View!.Model;
            // HasNewLayout is read before and after the layout action and is expected to be false,
            // then true.
            layoutBefore = new DetailViewDesigner(model).HasNewLayout();
            ((SimpleAction)view.Actions["LayoutCurrentDetailViewAction"]).DoExecute();
            layoutAfter = new DetailViewDesigner(model).HasNewLayout();
            var main = (IModelLayoutGroup)model.Layout.GetNode("Main").GetNode("Tab_Main");
            // Choosing item 3 is expected to split the main tab into Column_0 to Column_2 plus
            // Column_Last.
            view.ColumnsDetailViewAction.DoExecute(view.ColumnsDetailViewAction.Items.Single(i => i.Id == "3"));
            columns = string.Join(",", main.Select(c => c.Id));
            view.CreateHowToDetailViewAction.DoExecute();
            // Yields every descendant of a node depth first, each node before its own children, so
            // groups at any depth can be found.
            IEnumerable<DevExpress.ExpressApp.Model.Core.ModelNode> Nodes(DevExpress.ExpressApp.Model.Core.ModelNode node) => node.Nodes.SelectMany(n => new[] { n }.Concat(Nodes(n)));
            tips = Nodes((DevExpress.ExpressApp.Model.Core.ModelNode)model.Layout).OfType<IModelLayoutGroup>().SingleOrDefault(g => g.Id == "HowTo_Group")?.Caption;
            // The image is cleared so that the value read after the action can only come from it.
            main.ImageName = null;
            ((SimpleAction)view.Actions["SetTabImagesOfCurrentDetailViewAction"]).DoExecute();
            tabImage = main.ImageName;
            view.LockLayoutAction.DoExecute();
            lockedAfterLock = ((IModelLayoutLocking)model).LockLayout;
            // Locking is expected to set both the lock flag and FreezeLayout; after unlocking,
            // only the lock flag is checked.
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
            // Only columns with a non-negative index are kept, sorted by index, so the string
            // shows the visible column order.
            string Columns() => string.Join(",", list.Model.Columns.Where(c => c.Index >= 0).OrderBy(c => c.Index).Select(c => c.Id));
            columnsBefore = Columns();
            ((SimpleAction)app.ShowViewStrategy.Windows.Last().GetController<SysAdminWinViewController>().Actions["LayoutCurrentListViewAction"]).DoExecute();
            columnsAfter = Columns();

            // an organization unit (comments, documents, collections): laid out, its tabs updated; custom properties it has none
            var objectSpace = app.CreateObjectSpace(typeof(VELTETOR.BOMES.Persistent.OrganizationUnit));
            // A unit is created and committed before its detail view is shown.
            objectSpace.CreateObject<VELTETOR.BOMES.Persistent.OrganizationUnit>().Name = "Plant";
            objectSpace.CommitChanges();
            var unit = ShowDetailView<VELTETOR.BOMES.Persistent.OrganizationUnit>(app);
            var unitActions = unit.GetController<SysAdminWinViewController>();
            var unitModel = (IModelDetailView)unit.View!.Model;
            ((SimpleAction)unitActions.Actions["LayoutCurrentDetailViewAction"]).DoExecute();
            // The three tab actions run in a fixed order, and the label of the newest alert is
            // collected after each one, so the alerts list follows that order.
            foreach (var tab in new[] { unitActions.UpdateCommentTabAction, unitActions.UpdateDocumentTabAction, unitActions.UpdateOtherRelationsTabAction })
            {
                tab.DoExecute();
                alerts.Add(ControlsOf(Application.OpenForms.OfType<AlertForm>().Last()).OfType<Label>().Single().Text);
            }
            tabs = string.Join(",", unitModel.Layout.GetNode("Main").GetNodes<IModelLayoutGroup>().Select(g => g.Id));
            // Custom properties are refused for this class; the joined reasons for the refusal are
            // compared later.
            tabsRefused = string.Join("|", unitActions.UpdateCustomPropertiesTabAction.Enabled.GetKeys().Where(k => !unitActions.UpdateCustomPropertiesTabAction.Enabled[k]));
            translateViewRefused = string.Join("|", unitActions.TranslateViewAction.Enabled.GetKeys().Where(k => !unitActions.TranslateViewAction.Enabled[k]));

            // opened again with its new layout, the first property gets an info group with a text in each language
            unit = ShowDetailView<VELTETOR.BOMES.Persistent.OrganizationUnit>(app);
            System.Windows.Forms.Timer? infoDialog = null;
            using (CloseWhenShown<Form>(form =>
            {
                var items = app.ShowViewStrategy.Windows.Last();
                ControlsOf((Control)items.View!.Control!).OfType<System.Windows.Forms.ListView>().Single().Items[0].Selected = true;
                // The expected group id is the selected item's property name with _InfoGroup
                // appended; it is looked up in the layout after the dialogs close.
                infoGroup = ((VELTETOR.Enterprise.BusinessModelling.DomainComponents.InfoGroupLayoutItem)items.View.SelectedObjects[0]).Item.PropertyEditorModel.PropertyName + "_InfoGroup";
                // The language dialog opens only when the item list is accepted, so its handler is
                // armed before AcceptAction runs.
                infoDialog = CloseWhenShown<Form>(texts =>
                {
                    var dialog = app.ShowViewStrategy.Windows.Last();
                    foreach (var language in ((VELTETOR.Enterprise.BusinessModelling.DomainComponents.InfoGroupLayoutDialog)dialog.View!.CurrentObject).SupportedLanguages)
                        language.Text = "Info " + language.Name;
                    // Every supported language gets its own text before the dialog is accepted.
                    dialog.GetController<DialogController>().AcceptAction.DoExecute();
                });
                items.GetController<DialogController>().AcceptAction.DoExecute();
            }))
                unit.GetController<SysAdminWinViewController>().InfoDetailViewAction.DoExecute(unit.GetController<SysAdminWinViewController>().InfoDetailViewAction.Items.Single(i => i.Id == "CreateInfoItem"));
            infoDialog?.Dispose();
            // If the group is not found in the layout, infoGroup becomes null and the later
            // EndsWith check fails.
            infoGroup = Nodes((DevExpress.ExpressApp.Model.Core.ModelNode)unitModel.Layout).OfType<IModelLayoutGroup>().SingleOrDefault(g => g.Id == infoGroup)?.Id;

            // tab images for all detail views: the user confirms, the views not laid out yet are skipped
            System.Windows.Forms.Timer? skipped = null;
            using (CloseWhenShown<Form>(box =>
            {
                tabImagesMessages.Add(MessageOf(box));
                // Yes confirms the run; the handler for the summary that follows is armed before
                // this dialog closes.
                box.DialogResult = DialogResult.Yes;
                skipped = CloseWhenShown<Form>(done => tabImagesMessages.Add(MessageOf(done)));
            }))
                ((SimpleAction)unitActions.Actions["SetTabImagesOfAllDetailViewsAction"]).DoExecute();
            skipped?.Dispose();

            // the units' list gets its comment and document columns first
            var units = app.CreateListView(typeof(VELTETOR.BOMES.Persistent.OrganizationUnit), true);
            app.ShowViewStrategy.ShowView(new ShowViewParameters(units) { TargetWindow = TargetWindow.NewWindow }, new ShowViewSource(app.MainWindow, null));
            string UnitColumns() => string.Join(",", units.Model.Columns.Where(c => c.Index >= 0).OrderBy(c => c.Index).Select(c => c.Id).Take(3));
            // HasComments is moved to index 100 so that it is not among the first three columns
            // before the action.
            units.Model.Columns.Single(c => c.Id == "HasComments").Index = 100;
            hasColumnsBefore = UnitColumns();
            app.ShowViewStrategy.Windows.Last().GetController<SysAdminWinViewController>().UpdateHasCommentDocumentColumnsAction.DoExecute();
            hasColumnsAfter = UnitColumns();

            // the action containers of the model that no template shows are listed
            var modelActions = (SingleChoiceAction)tools.Actions["XafActionsApplicationModelAction"];
            // The list of containers is read from the message box object shown in the popup's
            // view.
            using (CloseWhenShown<DevExpress.ExpressApp.Win.Templates.PopupForm>(form => containers = (app.ShowViewStrategy.Windows.Last().View!.CurrentObject as VELTETOR.Enterprise.BusinessModelling.DomainComponents.IndependentMessageBox)?.Message))
                modelActions.DoExecute(modelActions.Items.Single(i => i.Id == "ShowActionsWithoutValidContainer"));

            // the actions are moved to their default containers: Print leaves the context menu, its preview stays in it
            modelActions.DoExecute(modelActions.Items.Single(i => i.Id == "MoveActionsToDefaultContainers"));
            // Reads the context-menu visibility of a model action; after the move, Print is
            // expected to be False and PrintPreview True.
            bool InContextMenu(string id) => ((VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ActionVisibility.IModelActionVisibility)app.Model.ActionDesign.Actions[id]).IsVisibleInContextMenu;
            printInContextMenu = $"{InContextMenu("Print")},{InContextMenu("PrintPreview")}";

            // the whole application is laid out: a detail view not laid out yet gets the new layout
            var reader = app.Model.BOModel.GetClass(typeof(VELTETOR.BOMES.Persistent.SqlReader)).DefaultDetailView;
            // The SqlReader detail view was not laid out earlier in this test, so it shows the
            // effect of laying out the whole application.
            readerLayoutBefore = new DetailViewDesigner(reader).HasNewLayout();
            ((SimpleAction)tools.Actions["LayoutApplicationAction"]).DoExecute();
            readerLayoutAfter = new DetailViewDesigner(reader).HasNewLayout();
            layoutApplication = ControlsOf(Application.OpenForms.OfType<AlertForm>().Last()).OfType<Label>().Single().Text;

            // the startup wizard opens in a popup; the error report action throws for the error report to show
            wizard = ((PopupWindowShowAction)view.Actions["ShowStartupWizardAction"]).ShowPopupWindow().View.Id;
            // The error report action is expected to throw, and the exception message is captured
            // for the assertion.
            errorReport = Assert.Throws<InvalidOperationException>(() => ((PopupWindowShowAction)view.Actions["ShowErrorReportAction"]).ShowPopupWindow()).Message;
        });

        Assert.Equal(new[] { "Tags were synchronized", "Tag generation was completed." }, messages);
        // string_agg with an order by gives the generated tags as one sorted, comma-joined string.
        Assert.Equal("test_tag_0,test_tag_1,test_tag_2", Execute(database, "select string_agg(\"Name\", ',' order by \"Name\") from \"Tag\" where \"Name\" like 'test_tag_%'"));
        Assert.Equal("Unlock Nested List Views: Success! View count: 17", unlocked);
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
        // Ten refreshes are expected, counted as output lines that start with TEST.
        Assert.Equal(10, refreshTimes!.Split('\n').Count(l => l.StartsWith("TEST ")));
        Assert.StartsWith("History,", columnsBefore);
        Assert.Equal("MonitoringBoard,ProcessingFlowInput,ProcessingFlowOutput,IsActive,IsLastProcessingCompleted,IsPullMethodSupported,IsPushMethodSupported,FlowType,LastProcessingDateFrom,LastProcessingDateTo,History,LastProcessingSavingFrequency,SourceGuid", columnsAfter);
        Assert.Equal("ElrivioStartupWizard_DetailView", wizard);
        Assert.Equal("Error occurred ...", errorReport);
        Assert.Equal("The source currency must be entered on the exchange rate.", ruleLoaded);
        Assert.Equal(new[] { "Comment tab was UPDATED.", "Document tab was UPDATED.", "Other Relations tab was UPDATED." }, alerts);
        Assert.Equal("Tab_Main,Tab_Comments,Tab_Documents,Tab_OtherRelations", tabs);
        Assert.Equal("Must be of type ICustomPropertiesSupported or the Custom properties Tab must already exist.", tabsRefused);
        Assert.StartsWith("The IElrivioXafApplication.GetTranslationOptions is not implemented", translateViewRefused);
        Assert.EndsWith("_InfoGroup", infoGroup);
        // The first message states how many detail views were found. Two of them, the processing
        // flow and the organization unit, were laid out in this test, so all the others must be
        // skipped: for example, 40 found gives 38 skipped.
        var views = int.Parse(System.Text.RegularExpressions.Regex.Match(tabImagesMessages[0], @"Number of detail views: (\d+)\.").Groups[1].Value);
        Assert.Equal($"Number of skipped detail views: {views - 2}.", tabImagesMessages[1]);
        Assert.DoesNotContain("HasComments", hasColumnsBefore);
        Assert.Equal("HasComments,HasDocuments,Description", hasColumnsAfter);
        Assert.StartsWith("Mapped containers in AM that has no cotainer in template:", containers);
        // Containers are listed one per line, with their actions indented by two spaces beneath
        // them.
        Assert.Contains("GlobalLayout" + Environment.NewLine + "  - RefactoringAction", containers);
        Assert.DoesNotContain("PopupActions", containers);
        Assert.DoesNotContain("ViewLayout", containers);
        Assert.Equal("False,True", printInContextMenu);
        Assert.False(readerLayoutBefore);
        Assert.True(readerLayoutAfter);
        // Both counts must be positive numbers without a leading zero.
        Assert.Matches(@"^Success! Detail View count: [1-9]\d*, List View count: [1-9]\d*$", layoutApplication);
        // The temp folder and its resx files are removed recursively; this line runs only after
        // every assertion above has passed.
        Directory.Delete(folder, true);
    }
}
