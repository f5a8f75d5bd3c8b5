using System.Diagnostics;
using System.Reflection;
using Installer.Controls;
using Installer.Framework;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Installer.Tests;

/// <summary>
/// Drives the installer's forms in this process. The installer's folder is where its exe is
/// (this test's output folder): each test writes the package there and removes it afterwards,
/// together with the installed-programs entry and the temporary folders it made.
/// </summary>
public abstract class WizardTest : IDisposable
{
    protected static readonly string InstallerFolder = Path.GetDirectoryName(Utils.GetInstallerFilePath())!;
    private readonly List<Form> forms = new();
    protected readonly string Temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "installer-test-" + Guid.NewGuid().ToString("N"))).FullName;
    private readonly string sampleYaml = File.ReadAllText(Utils.GetDeploymentYamlFilePath());

    /// <summary>Texts of the message boxes answered so far.</summary>
    protected readonly List<string> Messages = new();

    protected WizardTest()
    {
        Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\BOMES", false);
        SettingInstaller.Init(null);
    }

    /// <summary>A deployment.yaml with the given property lines (YAML list items).</summary>
    protected static void WriteYaml(string path, params string[] properties)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, "properties:\n" + string.Concat(properties.Select(p => "  - " + p + "\n")));
    }

    /// <summary>Files of one application of a package (the desktop client's exe among them).</summary>
    protected static void WriteApp(string folder, string content = "v2")
    {
        Directory.CreateDirectory(Path.Combine(folder, "bin"));
        File.WriteAllText(Path.Combine(folder, SettingInstaller.AppDesktopName + ".exe"), content);
        File.WriteAllText(Path.Combine(folder, "app.txt"), content);
        File.WriteAllText(Path.Combine(folder, "bin", "lib.txt"), content);
    }

    /// <summary>Shows the form; closing it later no longer ends the process.</summary>
    protected T Show<T>(T form) where T : Form
    {
        MethodInfo closed = form.GetType().GetMethod("WelcomeForm_FormClosed", BindingFlags.Instance | BindingFlags.NonPublic)!;
        form.FormClosed -= (FormClosedEventHandler)Delegate.CreateDelegate(typeof(FormClosedEventHandler), form, closed);
        forms.Add(form);
        form.Show();
        Pump(() => false, 200);
        return form;
    }

    protected static object Page(Form form) => Get<TabControl>(form, "tabControlWizard").SelectedTab.Controls[0];

    protected static T Get<T>(object owner, string field) =>
        (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)!.GetValue(owner)!;

    /// <summary>Raises a private event handler (a button's Click) of a form or page.</summary>
    protected static void Call(object owner, string handler) =>
        owner.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(owner, new object?[] { null, EventArgs.Empty });

    /// <summary>Opens a page of the wizard directly, as the wizard's own navigation does.</summary>
    protected static T SwitchTo<T>(Form form)
    {
        form.GetType().GetMethod("SwitchToPage", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(form, new object[] { typeof(T) });
        return (T)Page(form);
    }

    protected static void Next(Form form) => Call(form, "BtnNext_Click");

    protected static void Back(Form form) => Call(form, "BtnPrevious_Click");

    /// <summary>Lets the message loop run until the condition holds (or the time is up).</summary>
    protected static bool Pump(Func<bool> until, int milliseconds = 30000)
    {
        var watch = Stopwatch.StartNew();
        while (!until() && watch.ElapsedMilliseconds < milliseconds)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }

        return until();
    }

    /// <summary>Runs the action; each message box it opens is answered and its text kept.</summary>
    protected void Answering(DialogResult answer, Action action)
    {
        using var timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (_, _) =>
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                Messages.Add(Get<string>(box, "msgbox_text"));
                box.DialogResult = answer;
            }
        };
        timer.Start();
        action();
        timer.Stop();
    }

    public virtual void Dispose()
    {
        foreach (Form form in forms)
        {
            form.Dispose();
        }

        foreach (string item in new[] { "Apps", "deploymentShared.yaml", "VELTETOR.AppInstaller.zip" }.Select(i => Path.Combine(InstallerFolder, i)))
        {
            if (Directory.Exists(item)) Directory.Delete(item, true);
            if (File.Exists(item)) File.Delete(item);
        }

        Directory.CreateDirectory(Path.GetDirectoryName(Utils.GetDeploymentYamlFilePath())!);
        File.WriteAllText(Utils.GetDeploymentYamlFilePath(), sampleYaml);
        Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\BOMES", false);
        Directory.Delete(Temp, true);
    }
}
