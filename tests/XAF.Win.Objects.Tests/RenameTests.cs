/*
 * Renames a board through the rename action's input form, which is filled in and accepted when it
 * appears. The test then checks the prompt, the name on the current object, and the stored rows.
 */
using System.Windows.Forms;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using Xunit;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    [Fact]
    public void Rename_from_its_action_renames_a_board_in_the_database()
    {
        RecreateDatabase();
        string? asked = null, shown = null, name = null;
        RunAsAdmin(app =>
        {
            var frame = ShowDetailView<VELTETOR.BOMES.Persistent.MonitoringBoard>(app);
            name = ((VELTETOR.BOMES.Persistent.MonitoringBoard)frame.View.CurrentObject).Name;
            var rename = frame.GetController<NamingSupportedController>().RenameObjectAction;
            // the user types the new name into the input box and accepts it
            using (CloseWhenShown<DevExpress.XtraEditors.XtraForm>(form =>
            {
                var editor = ControlsOf(form).OfType<DevExpress.XtraEditors.TextEdit>().Single();
                // The prompt is recorded as the form caption plus the editor's current value, so
                // it should read "Rename Record: " followed by the old name.
                asked = form.Text + ": " + editor.EditValue;
                editor.EditValue = "Line 2";
                ControlsOf(form).OfType<Button>().First(b => b.DialogResult == DialogResult.OK).PerformClick();
            }))
                rename.DoExecute();
            shown = ((VELTETOR.BOMES.Persistent.MonitoringBoard)frame.View.CurrentObject).Name;
        });

        Assert.Equal($"Rename Record: {name}", asked);
        Assert.Equal("Line 2", shown);
        Assert.Equal(1L, Execute(database, "select count(*) from \"MonitoringBoard\" where \"Name\" = 'Line 2'"));
        // The old name is no longer stored, so the board was renamed rather than a second board
        // added.
        Assert.Equal(0L, Execute(database, $"select count(*) from \"MonitoringBoard\" where \"Name\" = '{name}'"));
    }
}
