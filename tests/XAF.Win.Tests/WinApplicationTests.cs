using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Templates;
using Npgsql;
using VELTETOR.BOMES.Tools.ConsoleApp.Commands.Xaf;
using VELTETOR.Enterprise.Xaf.Win.Templates.Forms;
using Xunit;

// The tests point the console at their own database through one machine-local configuration file.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XAF.Win.Tests;

/// <summary>
/// The Win application as XAF.Win's builder makes it (its start in this process; another test host of the same name
/// may run beside it, so the configuration allows concurrent execution; the output holds the console's
/// appsettings.json or the application's, so it also names the error reporter's section), and its two console commands as the Tools
/// console runs them (its net48 exe): the Win
/// application of XAF.Win's builder is set up and its database updater run, on a PostgreSQL database of the test's own
/// that the console's RecreateDatabase creates, dropped afterwards.
/// </summary>
public sealed partial class WinApplicationTests : IDisposable
{
    private const string Server = "Server=127.0.0.1;Port=5432;User Id=postgres;Password=postgres";
    private readonly string database = "vt_xafwin_" + Guid.NewGuid().ToString("N");
    private readonly string localConfiguration = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", $"appsettings.{Environment.MachineName}.local.json");
    private readonly string directory = Path.Combine(Path.GetTempPath(), "vt_xafwin_" + Guid.NewGuid().ToString("N"));

    public WinApplicationTests()
    {
        Directory.CreateDirectory(directory);
        Configure(database);
        // Mono's file dialogs keep the files chosen before in ~/.recently-used; once those point into the removed folders
        // of earlier tests, the next file dialog does not return
        File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".recently-used"));
    }

    private void Configure(string databaseName) =>
        File.WriteAllText(localConfiguration,
            $"{{ \"ConnectionString\": {{ \"ConnectionString\": \"XpoProvider=ElrivioPostgres;{Server};Database={databaseName}\" }}, \"AppSettings\": {{ \"AllowConcurrentExecution\": true }}, \"ExceptionReporter\": {{ \"Email.To\": \"support@contoso.example\" }} }}");

    // the database (and its DMS database) that the console's RecreateDatabase made with the startup configuration, once
    // in this process, copied for each test: a console run takes seconds, and the tests that start the application
    // must fit into the launcher's 120 seconds (see ConsoleCommandsFirst); one per test project, made again by its next run
    private static string? template;

    private void RecreateDatabase()
    {
        if (template == null)
        {
            var name = "vt_xafwin_template_" + typeof(WinApplicationTests).Assembly.GetName().Name!.Replace('.', '_').ToLowerInvariant();
            Configure(name);
            try { Succeeds("RecreateDatabase", "-m=DropDatabase", "-l=en", "-sc"); }
            finally { Configure(database); }
            template = name;
        }
        foreach (var suffix in new[] { "", "_dms" })
            Execute("postgres", $"CREATE DATABASE \"{database}{suffix}\" TEMPLATE \"{template}{suffix}\"");
    }

    // closes the application's forms; the main form asks whether to exit (the model's prompt on exit), the user answers Yes
    private void CloseForms(IEnumerable<Form> forms)
    {
        if (exitAnswer == null)
        {
            exitAnswer = new System.Windows.Forms.Timer { Interval = 300 };
            exitAnswer.Tick += (sender, e) =>
            {
                if (Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal) is { } question)
                    ControlsOf(question).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Yes")?.PerformClick();
            };
            exitAnswer.Start();
        }
        foreach (var form in forms.ToList()) form.Close();
    }

    private System.Windows.Forms.Timer? exitAnswer;

    public void Dispose()
    {
        exitAnswer?.Dispose();
        File.Delete(localConfiguration);
        Directory.Delete(directory, true);
        NpgsqlConnection.ClearAllPools();
        foreach (var name in new[] { database, database + "_dms" })
            Execute("postgres", $"DROP DATABASE IF EXISTS \"{name}\" WITH (FORCE)");
    }

    private static object? Execute(string databaseName, string sql)
    {
        using var connection = new NpgsqlConnection($"{Server};Database={databaseName}");
        connection.Open();
        using var command = new NpgsqlCommand(sql, connection);
        return command.ExecuteScalar();
    }

    // the console exe (from the output folder: the test runner loads shadow copies) runs as its own process under Mono
    // (its Main sets the console's encoding, and Mono then writes to the process's own output, which an in-process run
    // could not read)
    private static (int ExitCode, string Output) Run(params string[] arguments)
    {
        var start = new ProcessStartInfo("mono", string.Join(" ", new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(typeof(FinalizeXafWinApplicationCommand).Assembly.Location)) }.Concat(arguments).Select(a => $"\"{a}\"")))
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
        };
        using var process = Process.Start(start)!;
        var error = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output + error.Result);
    }

    // a run that must succeed: its output tells why it did not
    private static string Succeeds(params string[] arguments)
    {
        var (exitCode, output) = Run(arguments);
        Assert.True(exitCode == 0, output);
        return output;
    }

    private string Modules => (string)Execute(database, "select string_agg(\"Name\" || ' ' || \"Version\", ',' order by \"Name\") from \"ModuleInfo\"")!;

    internal static IEnumerable<System.Windows.Forms.Control> ControlsOf(System.Windows.Forms.Control control) =>
        control.Controls.Cast<System.Windows.Forms.Control>().SelectMany(child => new[] { child }.Concat(ControlsOf(child)));

    // the user logs on with the name (empty password), then acts once in each main window that opens; the last act ends the run
    private void RunAs(string userName, params Action<XafApplication>[] acts)
    {
        var launcher = ApplicationBuilder.CreateDefault().BuildLauncher();
        Exception? failure = null;
        var done = 0;
        Form? acted = null;
        ((WinApplication)launcher.Application).CustomHandleException += (sender, e) => failure ??= e.Exception;
        System.Threading.ThreadExceptionEventHandler threadException = (sender, e) => failure ??= e.Exception;
        Application.ThreadException += threadException;
        var timer = new System.Windows.Forms.Timer { Interval = 300 };
        timer.Tick += (sender, e) =>
        {
            var forms = Application.OpenForms.Cast<Form>().ToList();
            if (forms.OfType<LogonPopupForm>().FirstOrDefault() is { } logon)
            {
                var boxes = ControlsOf(logon).OfType<TextBox>().ToList();
                boxes[0].Text = userName;
                boxes[1].Text = "";
                ControlsOf(logon).OfType<Button>().First(b => b.Text == "Log On").PerformClick();
            }
            else if (done < acts.Length && forms.FirstOrDefault(f => f.Modal) is { } box)
            {
                failure ??= new InvalidOperationException($"{box.GetType().Name} {box.Text}: {MessageOf(box)}");
                box.Close();
            }
            else if (done < acts.Length && forms.OfType<MainRibbonForm>().FirstOrDefault(f => f != acted && !f.IsDisposed) is { } main)
            {
                acted = main;
                try { acts[done++](launcher.Application); }
                catch (Exception exception) { failure = exception; done = acts.Length; }
                if (done == acts.Length)
                {
                    timer.Stop();
                    CloseForms(Application.OpenForms.Cast<Form>());
                }
            }
        };
        timer.Start();
        var exitCode = launcher.Start([]);
        timer.Dispose();
        Application.ThreadException -= threadException;
        if (failure != null) throw new Xunit.Sdk.XunitException(failure.ToString());
        Assert.Equal(0, exitCode);
        Assert.Equal(acts.Length, done);
    }

    // the user logs admin on, then acts in the running main window once; what the act throws fails the test
    private void RunAsAdmin(Action<XafApplication> act) => RunAs("admin", act);

    // the user's answer to the first modal dialog of the type the action opens, then it is closed
    private static System.Windows.Forms.Timer CloseWhenShown<TForm>(Action<TForm> seen) where TForm : Form
    {
        var closer = new System.Windows.Forms.Timer { Interval = 300 };
        closer.Tick += (sender, e) =>
        {
            if (Application.OpenForms.OfType<TForm>().FirstOrDefault(f => f.Modal) is { } form)
            {
                closer.Stop();
                seen(form);
                form.Close();
            }
        };
        closer.Start();
        return closer;
    }

    // shows the detail view of the first object of the type in a new window, as opening it from its list does
    private static Frame ShowDetailView<T>(XafApplication app)
    {
        var objectSpace = app.CreateObjectSpace(typeof(T));
        var view = app.CreateDetailView(objectSpace, objectSpace.GetObjects<T>().First());
        app.ShowViewStrategy.ShowView(new ShowViewParameters(view) { TargetWindow = TargetWindow.NewWindow }, new ShowViewSource(app.MainWindow, null));
        return app.ShowViewStrategy.Windows.Last();
    }

    // the text of a message box (Mono's message box form keeps it in a field of its own)
    private static string MessageOf(Form form) =>
        form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(form) as string ?? form.Text;
}

/// <summary>
/// The console's commands (their own processes) first, the application's starts in this process last: once the
/// launcher's Start has returned, it ends the process 120 seconds later (ProcessUtils.SafetyShutDownJobsAndThreads),
/// so the tests that start the application must all fit into that time after the first of them.
/// </summary>
public sealed class ConsoleCommandsFirst : Xunit.Sdk.ITestCaseOrderer
{
    public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : Xunit.Abstractions.ITestCase =>
        testCases.OrderBy(t => t.TestMethod.Method.Name.StartsWith("FinalizeXafWinApplication") || t.TestMethod.Method.Name.StartsWith("UpdateModuleInfoWin") ? 0 : 1);
}
