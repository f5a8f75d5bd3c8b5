/*
 * Drives a whole Windows session from a timer to check, end to end, that the administrator can
 * change their own password. The launcher's Start call runs the message loop and returns only when
 * every form is closed, so all user input is simulated on timer ticks. Each tick checks the open
 * forms and acts on one of three: the logon popup, the change-password popup, or a main window not
 * handled yet. Counters and flags captured by the tick handler carry progress from one tick to the
 * next, and the assertions run after the loop has ended.
 */
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Templates;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Templates.Forms;
using Xunit;
using PermissionPolicyUser = VELTETOR.Enterprise.BusinessModelling.PermissionPolicyUser;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    [Fact]
    public void Change_my_password_logs_off_and_the_next_logon_takes_the_new_password_in_the_popup_after_showing_a_mismatch()
    {
        RecreateDatabase();
        var launcher = ApplicationBuilder.CreateDefault().BuildLauncher();
        var app = (WinApplication)launcher.Application;
        Exception? failure = null;
        // Only the first exception is kept, so a later one cannot hide the cause.
        app.CustomHandleException += (sender, e) => failure ??= e.Exception;
        Form? acted = null;
        var mainWindows = 0;
        var answers = 0;
        var mismatchShown = false;
        // Every 300 ms the handler below checks which window is up; ticks fire only while the
        // launcher's message loop is running.
        var timer = new System.Windows.Forms.Timer { Interval = 300 };
        timer.Tick += (sender, e) =>
        {
            var forms = Application.OpenForms.Cast<Form>().ToList();
            if (forms.OfType<LogonPopupForm>().FirstOrDefault() is { } logon)
            {
                // The first text box of the logon popup takes the user name, and every logon in
                // this test is as admin.
                ControlsOf(logon).OfType<TextBox>().First().Text = "admin";
                ControlsOf(logon).OfType<Button>().First(b => b.Text == "Log On").PerformClick();
            }
            else if (app.ShowViewStrategy.Windows.FirstOrDefault(w => w.View?.CurrentObject is ElrivioChangePasswordParameters) is { Form: { } popup })
            {
                // the user first types two different passwords: OK keeps the popup open and its Validation Message tells why;
                // then the new password twice, which OK accepts
                var boxes = ControlsOf(popup).OfType<TextBox>().ToList();
                // Each visit to the popup is one answer. Answer 0 gives two different passwords.
                // Answer 1 reads the mismatch message from the boxes and gives a matching pair. A
                // third visit therefore means the matching pair was refused.
                if (answers == 2) { failure ??= new InvalidOperationException("the popup refused the new password"); popup.Close(); return; }
                if (answers == 1) mismatchShown = boxes.Any(box => box.Text.Contains("Passwords Do Not Match"));
                boxes[0].Text = "Secret#2026pass";
                boxes[1].Text = answers++ == 0 ? "Secret#2026other" : "Secret#2026pass";
                ControlsOf(popup).OfType<ToolStrip>().SelectMany(strip => strip.Items.Cast<ToolStripItem>()).First(item => item.Text == "OK").PerformClick();
            }
            else if (forms.OfType<MainRibbonForm>().FirstOrDefault(f => f != acted && !f.IsDisposed) is { } main)
            {
                // Remembering the handled form stops later ticks from acting on the same main
                // window twice; the disposed check skips the window closed by the log off.
                acted = main;
                // A second main window appears only after the log off and the new logon, so it
                // ends the run; a recorded failure ends it too.
                if (++mainWindows == 2 || failure != null)
                {
                    timer.Stop();
                    CloseForms(Application.OpenForms.Cast<Form>());
                    return;
                }

                // the administrator's own detail view: Change My Password logs off
                try
                {
                    var objectSpace = app.CreateObjectSpace(typeof(PermissionPolicyUser));
                    var view = app.CreateDetailView(objectSpace, objectSpace.GetObjects<PermissionPolicyUser>().Single(u => u.UserName == "admin"));
                    app.ShowViewStrategy.ShowView(new ShowViewParameters(view) { TargetWindow = TargetWindow.NewWindow }, new ShowViewSource(app.MainWindow, null));
                    var change = app.ShowViewStrategy.Windows.Last().GetController<PermissionPolicyUserViewController>().ChangeMyPasswordAction;
                    if (!change.Active || !change.Enabled) throw new InvalidOperationException("Change My Password is off");
                    // Executing the action logs off, which brings the logon popup back on a later
                    // tick.
                    change.DoExecute();
                }
                catch (Exception exception)
                {
                    failure = exception;
                    timer.Stop();
                    CloseForms(Application.OpenForms.Cast<Form>());
                }
            }
        };
        timer.Start();
        // Start blocks until all forms are closed and must return exit code 0.
        Assert.Equal(0, launcher.Start([]));
        timer.Dispose();
        // The exception is rethrown here, outside the message loop, with its full text so the
        // stack trace shows in the test output.
        if (failure != null) throw new Xunit.Sdk.XunitException(failure.ToString());

        Assert.Equal(2, mainWindows);
        Assert.True(mismatchShown);
        // The query joins both flags as text: a cleared first-logon flag and a non-empty stored
        // password give "false,true".
        Assert.Equal("false,true", Execute(database, "select \"ChangePasswordOnFirstLogon\"::text || ',' || (length(\"StoredPassword\") > 0)::text from \"PermissionPolicyUser\" where \"UserName\" = 'admin'"));
    }
}
