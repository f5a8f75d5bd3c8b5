/*
 * Exercises the main window's shell actions and the system setup's SMTP test end to end. The first
 * test runs the main window controller's tab layout, resize, dashboard, feedback and desktop
 * settings actions in one admin run. It captures what each action produced in locals and asserts
 * them after the run, reading the stored tab layout back from the user table by SQL. The second
 * test starts an SMTP listener on a loopback port and types its address into the system setup
 * detail view. It saves through the toolbar and runs the connection test twice, before and after
 * stopping the listener, capturing the shown form each time.
 */
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Templates;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Templates.Forms;
using Xunit;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    [Fact]
    public void Shell_main_window_actions_store_the_tab_layout_open_the_dashboards_and_the_feedback_form()
    {
        RecreateDatabase();
        // The captured values are nullable so that a step which never ran leaves null, and its
        // assertion fails instead of matching a default value.
        string? dashboards = null, feedback = null, user = null;
        bool? diagnosticInfo = null, diagnosticInfoAfter = null, diagnosticsTab = null;
        System.Drawing.Size? size = null;
        var tabItems = new List<string>();
        RunAsAdmin(app =>
        {
            var controller = app.MainWindow.GetController<GeneralWinMainWindowController>();
            // The user name taken from security is asserted to be "admin" after the run, which
            // ties the stored tab layout to the admin row the query reads.
            user = ((VELTETOR.Enterprise.Xaf.IElrivioXafApplication)app).GetCurrentUserFromSecurity()?.UserName;
            // The captions are kept in their item order, and the assertion expects exactly Left,
            // Right, Top, Bottom in that order.
            tabItems.AddRange(controller.TabHeaderLocationAction.Items.Select(i => i.Caption));

            // the tab layout: each choice is stored on the logged-on user
            controller.TabHeaderLocationAction.DoExecute(controller.TabHeaderLocationAction.Items.First(i => Equals(i.Data, ElrivioLayoutLocation.Right)));
            // Each choice is located by its Data enum value rather than its caption, and the query
            // later compares the stored columns with these same values cast to int.
            controller.TabHeaderOrientationAction.DoExecute(controller.TabHeaderOrientationAction.Items.First(i => Equals(i.Data, ElrivioOrientation.Vertical)));
            controller.NewTabPositionAction.DoExecute(controller.NewTabPositionAction.Items.First(i => Equals(i.Data, ElrivioPosition.First)));

            // the window menu sizes the main form to the chosen item
            controller.ResizeWindowAction.DoExecute(controller.ResizeWindowAction.Items.First(i => Equals(i.Data, "800x600")));
            // The main window's template is cast to a Form, and after the "800x600" item its Size
            // must be 800 by 600.
            size = ((Form)app.MainWindow.Template).Size;

            // the dashboard menu's first item opens the dashboards' list in a new window
            controller.DashboardAction.DoExecute(controller.DashboardAction.Items[0]);
            // The newest window of the show-view strategy is taken as the one the dashboard item
            // opened, and its view id must be the dashboards' list view.
            dashboards = app.ShowViewStrategy.Windows.Last().View?.Id;

            // the feedback form (modal) opens with its title, and its diagnostics tab only for a System account; the user closes it
            using (CloseWhenShown<VELTETOR.Enterprise.Xaf.Win.ExceptionHandling.ExceptionReporter>(form =>
            {
                feedback = form.Text;
                // The diagnostics page is found by the Name of its TabPage among all nested
                // controls, and for the admin account it is expected to be absent.
                diagnosticsTab = ControlsOf(form).OfType<TabPage>().Any(page => page.Name == "xtraTabPage_DiagnosticsInfo");
            }))
                ((SimpleAction)controller.Actions["FeedbackFormAction"]).DoExecute();

            // the desktop settings: the popup shows the model's options, accepting it writes the changed one back
            var settings = controller.ShowDesktopApplicationSettingsAction;
            // Showing the popup builds the settings object before anything is accepted, so the
            // shown value can be compared with the model's option first.
            var popup = settings.ShowPopupWindow();
            var options = (VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ModelOptions.IModelDiagnosticInfo)app.Model.Options;
            diagnosticInfo = options.IsDiagnosticInfoEnabled;
            var shown = (VELTETOR.Enterprise.BusinessModelling.DomainComponents.DesktopApplicationSettings)popup.View.CurrentObject;
            Assert.Equal(diagnosticInfo, shown.IsDiagnosticInfoEnabled);
            // The shown value is inverted so that accepting must change the model; for example
            // true in the popup becomes false, and the option is then expected to read false.
            shown.IsDiagnosticInfoEnabled = !shown.IsDiagnosticInfoEnabled;
            // Executing the action with the popup window stands for the user accepting it, which
            // writes the popup's object back to the model options.
            settings.DoExecute(popup);
            diagnosticInfoAfter = options.IsDiagnosticInfoEnabled;
        });

        Assert.Equal("admin", user);
        Assert.Equal(new[] { "Left", "Right", "Top", "Bottom" }, tabItems);
        // The SQL joins the three integer columns with single spaces, so the expected string is
        // the three enum values cast to int, separated the same way.
        Assert.Equal($"{(int)ElrivioLayoutLocation.Right} {(int)ElrivioOrientation.Vertical} {(int)ElrivioPosition.First}",
            Execute(database, "select \"TabHeaderLocation\" || ' ' || \"TabHeaderOrientation\" || ' ' || \"NewTabPosition\" from \"PermissionPolicyUser\" where \"UserName\" = 'admin'"));
        Assert.Equal(new System.Drawing.Size(800, 600), size);
        Assert.Equal("DashboardData_ListView", dashboards);
        Assert.False(string.IsNullOrEmpty(feedback));
        Assert.False(diagnosticsTab);
        Assert.Equal(!diagnosticInfo, diagnosticInfoAfter);
    }
}

public sealed partial class WinApplicationTests
{
    /// <summary>An SMTP server on 127.0.0.1 that speaks enough of the protocol for a client to connect and send.</summary>
    private sealed class SmtpListener : IDisposable
    {
        /// <summary>
        /// Port 0 lets the operating system pick a free loopback port, and the real one is read
        /// from LocalEndpoint only after Start.
        /// </summary>
        private readonly System.Net.Sockets.TcpListener listener = new(System.Net.IPAddress.Loopback, 0);

        public SmtpListener()
        {
            listener.Start();
            Port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            // The serve loop runs on the thread pool without being awaited, so the constructor
            // returns as soon as the socket is listening.
            Task.Run(ServeAsync);
        }

        public int Port { get; }

        /// <summary>
        /// Every line the client sends is recorded, including the message lines inside DATA. Writes
        /// happen under a lock on the list, because the serve loop runs on another thread.
        /// </summary>
        public List<string> Commands { get; } = [];

        private async Task ServeAsync()
        {
            try
            {
                while (true)
                {
                    // Clients are served one at a time, and the next accept waits until the
                    // current client closes the stream or sends QUIT.
                    using var client = await listener.AcceptTcpClientAsync();
                    using var stream = client.GetStream();
                    var reader = new StreamReader(stream, System.Text.Encoding.ASCII);
                    // SMTP replies are lines ending in CRLF, and AutoFlush sends each reply at
                    // once so that the client is never left waiting on a buffered line.
                    var writer = new StreamWriter(stream, System.Text.Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                    // The 220 greeting is sent before any command is read, because the client
                    // waits for it before it sends EHLO.
                    await writer.WriteLineAsync("220 localhost ready");
                    string? line;
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        lock (Commands) Commands.Add(line);
                        var verb = line.Split(' ')[0].ToUpperInvariant();
                        // The EHLO reply spans two lines, where "250-" continues the reply and
                        // "250 " ends it, and it advertises only 8BITMIME.
                        if (verb == "EHLO") { await writer.WriteLineAsync("250-localhost"); await writer.WriteLineAsync("250 8BITMIME"); }
                        else if (verb == "DATA")
                        {
                            await writer.WriteLineAsync("354 go ahead");
                            while ((line = await reader.ReadLineAsync()) != null && line != ".") lock (Commands) Commands.Add(line);
                            await writer.WriteLineAsync("250 queued");
                        }
                        else if (verb == "QUIT") { await writer.WriteLineAsync("221 bye"); break; }
                        else await writer.WriteLineAsync("250 OK");
                    }
                }
            }
            catch (Exception)
            {
                // the listener stopped
            }
        }

        /// <summary>
        /// Stopping the listener makes the second connection test fail to connect, and it also ends
        /// the serve loop through its catch.
        /// </summary>
        public void Dispose() => listener.Stop();
    }

    // the user types the text into the text box of the member's editor
    private static void TypeInto(Frame frame, string member, string text) =>
        ControlsOf((Control)((DetailView)frame.View!).FindItem(member).Control).OfType<TextBox>().Single().Text = text;

    [Fact]
    public void SystemSetup_smtp_test_connects_to_the_configured_server_and_warns_when_it_refuses()
    {
        RecreateDatabase();
        // The listener starts before the run, so its port is known when it is typed into the
        // editor.
        var server = new SmtpListener();
        string? connected = null, refused = null;
        RunAsAdmin(app =>
        {
            // the administrator types the SMTP server into the system setup's editors, saves it from the window's tool
            // strip and tests it
            var frame = ShowDetailView<SystemSetup>(app);
            var setup = (SystemSetup)frame.View.CurrentObject;
            // Host and port are typed into the editors' text boxes as a user would, and the final
            // query checks that both reached the saved row.
            TypeInto(frame, nameof(SystemSetup.Mail_HostName), "127.0.0.1");
            TypeInto(frame, nameof(SystemSetup.Mail_Port), server.Port.ToString());
            // These two settings are set on the object directly. No secure socket option and no
            // authentication match a listener that only answers plain text lines.
            setup.Mail_SecureSocketOptions = VELTETOR.Enterprise.BusinessModelling.ElrivioSecureSocketOptions.None;
            setup.Mail_UseAuthentication = false;
            var test = frame.GetController<VELTETOR.Enterprise.Xaf.Win.Controllers.SystemSetupViewController>().TestSmtpConfigurationAction;
            // The test action is disabled for the unsaved record and is expected to become usable
            // after the toolbar's Save.
            Assert.False(test.Enabled, "the test needs the record saved first");
            ControlsOf(((WinWindow)frame).Form).OfType<ToolStrip>().SelectMany(strip => strip.Items.Cast<ToolStripItem>())
                .First(item => item.Text == "Save" && item.Available).PerformClick();
            // The title and message of the form shown during the test are joined as "title:
            // message", and the success case expects the Info title.
            using (CloseWhenShown<Form>(form => connected = form.Text + ": " + MessageOf(form)))
                test.DoExecute();

            // the server goes away: the same test now warns
            server.Dispose();
            // With the listener stopped, the same action now shows a warning, which must contain
            // the text saying that the connection could not be established.
            using (CloseWhenShown<Form>(form => refused = form.Text + ": " + MessageOf(form)))
                test.DoExecute();
        });

        Assert.Equal("Info: The connection with the SMTP server was successfully established.", connected);
        Assert.Contains(server.Commands, c => c.StartsWith("EHLO"));
        Assert.Contains("The connection to the SMTP server could not be established", refused);
        Assert.Equal($"127.0.0.1:{server.Port}", Execute(database, "select \"Mail_HostName\" || ':' || \"Mail_Port\" from \"SystemSetup\""));
    }
}
