using System.Windows.Forms;
using DevExpress.ExpressApp;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using Xunit;
using ProcessUtilsOpened = VELTETOR.Utils.RunApplicationByOpenVerbWin32ExceptionHandler;

// opening a document: each launcher's start adds its handler of a file no program opens and never removes it (the
// launcher's own note), so the test that opens one runs first, while its launcher is the only one
[assembly: TestCaseOrderer("XAF.Win.Tests.DocumentOpeningFirst", "XAF.Win.Documents.Tests")]

namespace XAF.Win.Tests;

public sealed class DocumentOpeningFirst : Xunit.Sdk.ITestCaseOrderer
{
    public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : Xunit.Abstractions.ITestCase =>
        testCases.OrderBy(t => t.TestMethod.Method.Name.Contains("opened") ? 0 : 1);
}

public sealed partial class WinApplicationTests
{
    // the file dialog's user: types the path into its file name box and opens it
    private static void OpenFile(Form dialog, string path)
    {
        ControlsOf(dialog).OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
        ControlsOf(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
    }

    // the list view of the type in a new window, as its navigation item opens it
    private static Frame ShowListView<T>(XafApplication app)
    {
        var view = app.CreateListView(typeof(T), true);
        app.ShowViewStrategy.ShowView(new ShowViewParameters(view) { TargetWindow = TargetWindow.NewWindow }, new ShowViewSource(app.MainWindow, null));
        return app.ShowViewStrategy.Windows.Last();
    }

    // the user clicks the row of the object in the list's grid
    private static void SelectRow(Frame frame, object obj)
    {
        var listView = (DevExpress.ExpressApp.ListView)frame.View!;
        var index = listView.CollectionSource.List.IndexOf(obj);
        var rows = ControlsOf((Control)listView.Control!).OfType<System.Windows.Forms.ListView>().Single();
        rows.Items[index].Selected = true;
    }

    [Fact]
    public void Documents_are_added_to_an_organization_unit_from_its_action_stored_in_the_DMS_database_opened_saved_as_a_file_and_replaced()
    {
        RecreateDatabase();
        // the administrator has switched the document type question off (its chooser view is not in the model)
        Execute(database, "update \"SystemSetup\" set \"Dms_ShowDocumentTypeSelection\" = false");
        var file = Path.Combine(directory, "offer.txt");
        File.WriteAllText(file, "the offer");
        var saved = Path.Combine(directory, "offer copy.txt");
        var replacement = Path.Combine(directory, "offer 2.txt");
        File.WriteAllText(replacement, "the new offer");
        string? listEditor = null, opened = null, refusal = null;
        string? content = null;
        ProcessUtilsOpened opening = (fileName, arguments, exception, e) => { opened = fileName; content = File.ReadAllText(fileName); };
        VELTETOR.Utils.ProcessUtils.RunApplicationByOpenVerbWin32Exception += opening;
        try
        {
            RunAsAdmin(app =>
            {
                var objectSpace = app.CreateObjectSpace(typeof(OrganizationUnit));
                var unit = objectSpace.CreateObject<OrganizationUnit>();
                unit.Name = "Plant";
                objectSpace.CommitChanges();

                // the user selects the unit in its list and adds a file to it: the file dialog is answered with the file
                var units = ShowListView<OrganizationUnit>(app);
                SelectRow(units, units.View!.ObjectSpace.GetObject(unit));
                using (CloseWhenShown<Form>(dialog => OpenFile(dialog, file)))
                    units.GetController<IDocumentsSupportedViewController>().AddNewFilesOnDocumentsSupportedObjectAction.DoExecute();

                // the documents' list shows it in the document list editor; opening it fetches the content into the local cache
                var documents = ShowListView<Document>(app);
                listEditor = ((DevExpress.ExpressApp.ListView)documents.View!).Editor?.GetType().Name;
                SelectRow(documents, documents.View!.ObjectSpace.GetObjects<Document>().Single());
                // no program opens a text file here: the application says so in its message box, which the user closes
                using (CloseWhenShown<DevExpress.ExpressApp.Win.Templates.PopupForm>(form => refusal = (app.ShowViewStrategy.Windows.Last().View?.CurrentObject as VELTETOR.Enterprise.BusinessModelling.DomainComponents.IndependentMessageBox)?.Message))
                    documents.GetController<IDocumentProviderWinViewController>().OpenDocumentAction.DoExecute();
                // the user saves the document as another file: the save dialog is answered with its path
                using (CloseWhenShown<Form>(dialog => AnswerFile(dialog, saved, "Save")))
                    documents.GetController<IDocumentProviderWinViewController>().SaveDocumentAsAction.DoExecute();
                // the user replaces the document's content with another file: the open dialog is answered with its path
                using (CloseWhenShown<Form>(dialog => OpenFile(dialog, replacement)))
                    documents.GetController<IDocumentProviderWinViewController>().ReplaceDocumentContentAction.DoExecute();
            });
        }
        finally
        {
            VELTETOR.Utils.ProcessUtils.RunApplicationByOpenVerbWin32Exception -= opening;
            // the document's read-only copy in the local cache goes with the test
            if (opened != null && File.Exists(opened))
            {
                File.SetAttributes(opened, FileAttributes.Normal);
                Directory.Delete(Path.GetDirectoryName(opened)!, true);
            }
        }

        Assert.Equal("DocumentListEditor", listEditor);
        Assert.Equal("offer.txt 13", Execute(database, "select \"Name\" || ' ' || \"Size\" from \"Document\""));
        Assert.Equal(1L, Execute(database, "select count(*) from \"DocumentLink\" l join \"Party\" p on p.\"Id\" = l.\"Party\" join \"Document\" d on d.\"Id\" = l.\"Document\" where p.\"Name\" = 'Plant'"));
        // the first content stays stored beside the one that replaced it, which the document names
        Assert.Equal("the new offer, the offer", Execute(database + "_dms", "select string_agg(convert_from(\"Content\", 'UTF8'), ', ' order by \"Content\") from \"DMS_Storage_FileData\""));
        Assert.Equal("the new offer", System.Text.Encoding.UTF8.GetString((byte[])Execute(database + "_dms", $"select \"Content\" from \"DMS_Storage_FileData\" where \"Id\" = '{Execute(database, "select \"ContentHash\" from \"Document\"")}'")!));
        Assert.EndsWith("offer.txt", opened);
        Assert.Equal("the offer", content);
        Assert.False(string.IsNullOrEmpty(refusal));
        Assert.Equal("the offer", File.ReadAllText(saved));
    }
}

public sealed partial class WinApplicationTests
{
    [Fact]
    public void Detach_from_hierarchy_makes_an_organization_unit_a_root_and_is_refused_for_a_root()
    {
        RecreateDatabase();
        bool? rootEnabled = null, childEnabled = null;
        string? reason = null;
        RunAsAdmin(app =>
        {
            var objectSpace = app.CreateObjectSpace(typeof(OrganizationUnit));
            var plant = objectSpace.CreateObject<OrganizationUnit>();
            plant.Name = "Plant";
            var line = objectSpace.CreateObject<OrganizationUnit>();
            line.Name = "Line 1";
            line.ParentItem = plant;
            objectSpace.CommitChanges();

            var units = ShowListView<OrganizationUnit>(app);
            var detach = units.GetController<IHierarchySupportedViewController>().DetachFromHierarchyAction;
            // a root unit has no parent to leave
            SelectRow(units, units.View!.ObjectSpace.GetObject(plant));
            rootEnabled = detach.Enabled.ResultValue;
            reason = detach.Enabled.GetKeys().FirstOrDefault(k => !detach.Enabled[k]);
            // the line leaves the plant
            SelectRow(units, units.View!.ObjectSpace.GetObject(line));
            childEnabled = detach.Enabled.ResultValue;
            detach.DoExecute();
        });

        Assert.False(rootEnabled);
        Assert.Equal("The record is not attached to any parent item", reason);
        Assert.True(childEnabled);
        Assert.Equal(0L, Execute(database, "select count(*) from \"Party\" where \"ParentItem\" is not null"));
        Assert.Equal(2L, Execute(database, "select count(*) from \"Party\" where \"Name\" in ('Plant', 'Line 1')"));
    }
}

public sealed partial class WinApplicationTests
{
    [Fact]
    public void A_web_link_document_is_added_from_the_documents_list_with_the_copied_address_made_valid_and_its_address_copied_from_its_row()
    {
        RecreateDatabase();
        string? prefilled = null, copied = null;
        RunAsAdmin(app =>
        {
            // the user has copied an address, then adds a new web link in the documents' list
            Clipboard.SetText("https://intranet.contoso.example/offer");
            var documents = ShowListView<Document>(app);
            var add = documents.GetController<IDocumentProviderWinViewController>().AddDocumentAction;
            using (CloseWhenShown<Form>(form =>
            {
                // the dialog shows the copied address; the user names the link and accepts
                var dialog = app.ShowViewStrategy.Windows.Last();
                var link = (VELTETOR.Enterprise.BusinessModelling.DomainComponents.NewLinkDialog)dialog.View!.CurrentObject;
                prefilled = link.TargetLink;
                link.Name = "Offer";
                // the user has typed a character no address holds; the dialog's action makes it a valid link
                link.TargetLink += "|";
                dialog.GetController<NewLinkDialogDetailViewController>().ConvertToValidLinkAction.DoExecute();
                dialog.GetController<DevExpress.ExpressApp.SystemModule.DialogController>().AcceptAction.DoExecute();
            }))
                add.DoExecute(add.Items.First(i => i.Id == "NewWebLink"));

            // later the user copies the link's address from its row
            Clipboard.Clear();
            SelectRow(documents, documents.View!.ObjectSpace.GetObjects<Document>().Single());
            documents.GetController<IDocumentProviderWinViewController>().CopyLinkAddressAction.DoExecute();
            copied = Clipboard.GetText();
        });

        Assert.Equal("https://intranet.contoso.example/offer", prefilled);
        Assert.Equal("Offer https://intranet.contoso.example/offer true", Execute(database, "select \"Name\" || ' ' || \"Url\" || ' ' || \"IsLink\" from \"Document\""));
        Assert.Equal("https://intranet.contoso.example/offer", copied);
    }
}
