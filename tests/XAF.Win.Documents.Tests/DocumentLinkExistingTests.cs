using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using Xunit;

namespace XAF.Win.Tests;

/// <summary>
/// DMS: a document stored before is linked to an object from its documents' nested list, its detail view
/// opened from the link's row and the link removed again.
/// </summary>
public sealed partial class WinApplicationTests
{
    private const string LinkedQuery = "select string_agg(p.\"Name\" || ' ' || d.\"Name\", ', ') from \"DocumentLink\" l join \"Party\" p on p.\"Id\" = l.\"Party\" join \"Document\" d on d.\"Id\" = l.\"Document\"";

    [Fact]
    public void A_stored_document_is_linked_to_an_organization_unit_from_the_documents_list_of_its_detail_view_edited_and_unlinked()
    {
        RecreateDatabase();
        string? nestedView = null, edited = null;
        object? linked = null;
        RunAsAdmin(app =>
        {
            var objectSpace = app.CreateObjectSpace(typeof(OrganizationUnit));
            objectSpace.CreateObject<OrganizationUnit>().Name = "Plant";
            var manual = objectSpace.CreateObject<Document>();
            manual.Name = manual.OriginalName = "Manual";
            manual.IsLink = true;
            manual.Url = "https://intranet.contoso.example/manual";
            objectSpace.CommitChanges();

            // the unit's detail view: its documents' nested list in its own frame, with the link action
            var unit = ShowDetailView<OrganizationUnit>(app);
            var documents = ((DetailView)unit.View!).GetItems<ListPropertyEditor>().Single(e => e.MemberInfo.Name == "DocumentLinks");
            nestedView = documents.ListView?.Id;
            var link = documents.Frame.GetController<IDocumentProviderWinViewController>().LinkDocumentAction;
            // the document chooser (a modal window): the user picks the stored document and accepts
            using (CloseWhenShown<System.Windows.Forms.Form>(form => ChooseAndAccept<Document>(app, d => d.Name == "Manual")))
                link.DoExecute();
            linked = Execute(database, LinkedQuery);

            // the user opens the linked document's own detail view from its row
            var controller = documents.Frame.GetController<IDocumentProviderWinViewController>();
            SelectRow(documents.Frame, documents.ListView!.CollectionSource.List.Cast<object>().Single());
            controller.EditDocumentAction.DoExecute();
            edited = (app.ShowViewStrategy.Windows.Last().View?.CurrentObject as Document)?.Name;
            // then unlinks it, confirming the question
            SelectRow(documents.Frame, documents.ListView!.CollectionSource.List.Cast<object>().Single());
            using (CloseWhenShown<System.Windows.Forms.Form>(form => form.DialogResult = System.Windows.Forms.DialogResult.Yes))
                controller.UnlinkDocumentAction.DoExecute();
        });

        Assert.Equal("DocumentLink_ListView", nestedView);
        Assert.Equal("Plant Manual", linked);
        Assert.Equal("Manual", edited);
        // the link is gone, the document stays
        Assert.Equal(DBNull.Value, Execute(database, LinkedQuery));
        Assert.Equal(1L, Execute(database, "select count(*) from \"Document\" where \"Name\" = 'Manual'"));
    }
}
