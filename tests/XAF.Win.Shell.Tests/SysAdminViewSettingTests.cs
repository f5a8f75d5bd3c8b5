/*
 * As the sysadmin, opens the view-setting popup on a task job list, edits the caption and the
 * footer in its editors and accepts it. It then checks that the frame now shows a new list view
 * built from the changed model.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.XtraEditors;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using Xunit;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    [Fact]
    public void Sysadmin_changes_the_setting_of_a_list_view_in_its_popup_and_the_recreated_view_has_it()
    {
        RecreateDatabase();
        string? popupView = null, shownCaption = null, caption = null;
        bool recreated = false, footer = false;
        RunAs("sysadmin", app =>
        {
            var list = app.CreateListView(typeof(VELTETOR.Enterprise.BusinessModelling.TaskJob), true);
            app.ShowViewStrategy.ShowView(new ShowViewParameters(list) { TargetWindow = TargetWindow.NewWindow }, new ShowViewSource(app.MainWindow, null));
            var frame = app.ShowViewStrategy.Windows.Last();
            var action = (PopupWindowShowAction)frame.GetController<SysAdminWinViewController>().Actions["ChangeViewSettingAction"];

            // the popup shows the list's setting in its editors; the user changes the caption, shows the footer and accepts
            var popup = action.ShowPopupWindow();
            popupView = popup.View!.Id;
            // The editors' controls exist only after CreateControls, so EditorOf can read and set
            // edit values only after this call.
            popup.View.CreateControls();
            BaseEdit EditorOf(string member) => (BaseEdit)((DetailView)popup.View).GetItems<PropertyEditor>().Single(i => i.Id == member).Control!;
            shownCaption = (string)EditorOf("Caption").EditValue;
            EditorOf("Caption").EditValue = "Scheduled jobs";
            EditorOf("IsFooterVisible").EditValue = true;
            // Executing the action with the popup window stands in for the user's OK and applies
            // the setting.
            action.DoExecute(popup);

            var view = (DevExpress.ExpressApp.ListView)frame.View!;
            // Reference inequality shows that the frame now holds a new view, not the one created
            // above.
            recreated = view != list;
            caption = view.Model.Caption;
            footer = view.Model.IsFooterVisible;
        });

        Assert.Equal("ListViewSetting_DetailView", popupView);
        Assert.Equal("Task Job", shownCaption);
        Assert.True(recreated);
        Assert.Equal("Scheduled jobs", caption);
        Assert.True(footer);
    }
}
