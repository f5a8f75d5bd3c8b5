/*
 * Starts the configured Win application and returns the launcher's exit code.
 */
namespace XAF.Win;

internal static class Program
{
    [STAThread]
    private static int Main(string[] args) => ApplicationBuilder.CreateDefault().BuildLauncher().Start(args);
}
