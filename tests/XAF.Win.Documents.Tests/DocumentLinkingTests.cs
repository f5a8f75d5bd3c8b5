using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using Xunit;

namespace XAF.Win.Tests;

/// <summary>
/// DMS: the document type question when a file is added.
/// </summary>
public sealed partial class WinApplicationTests
{
    // the file dialog's user: types the path into its file name box and presses the button
    private static void AnswerFile(Form dialog, string path, string button)
    {
        ControlsOf(dialog).OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
        ControlsOf(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();
    }

    // the chooser shown in the last window: the user clicks the row the condition picks and accepts
    private static void ChooseAndAccept<T>(XafApplication app, Func<T, bool> row)
    {
        var dialog = app.ShowViewStrategy.Windows.Last();
        SelectRow(dialog, ((DevExpress.ExpressApp.ListView)dialog.View!).CollectionSource.List.Cast<T>().Single(row)!);
        dialog.GetController<DialogController>().AcceptAction.DoExecute();
    }

    [Fact]
    public void A_file_added_to_the_documents_list_gets_the_document_type_the_user_chooses()
    {
        RecreateDatabase();
        Execute(database, "update \"SystemSetup\" set \"Dms_ShowDocumentTypeSelection\" = true");
        var file = Path.Combine(directory, "offer.txt");
        File.WriteAllText(file, "the offer");
        RunAsAdmin(app =>
        {
            var objectSpace = app.CreateObjectSpace(typeof(DocumentType));
            var offer = objectSpace.CreateObject<DocumentType>();
            offer.Code = "OFFER";
            offer.Name = "Offer";
            objectSpace.CommitChanges();

            // the user adds a file in the documents' list: the file dialog, then the document type question
            var documents = ShowListView<Document>(app);
            var add = documents.GetController<IDocumentProviderWinViewController>().AddDocumentAction;
            using (CloseWhenShown<Form>(dialog => AnswerFile(dialog, file, "Open")))
            using (CloseWhenShown<DevExpress.ExpressApp.Win.Templates.PopupForm>(form => ChooseAndAccept<DocumentType>(app, t => t.Code == "OFFER")))
                add.DoExecute(add.Items.First(i => i.Id == "NewFile"));
        });

        Assert.Equal("offer.txt OFFER", Execute(database, "select d.\"Name\" || ' ' || t.\"Code\" from \"Document\" d join \"DocumentType\" t on t.\"Id\" = d.\"DocumentType\""));
    }
}
