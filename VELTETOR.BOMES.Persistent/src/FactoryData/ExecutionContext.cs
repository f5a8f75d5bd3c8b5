namespace VELTETOR.BOMES.Persistent.FactoryData;

/// <summary>
/// The process that runs the monitoring boards: the program sets it once at start
/// (<see cref="MonitoringBoardRunner.SetCurrentExecutionContext"/>) and every board the runner
/// loads carries it.
/// </summary>
public sealed class ExecutionContext
{
    private ExecutionContext(string machineName, int processId, string applicationName)
    {
        MachineName = machineName;
        ProcessId = processId;
        ApplicationName = applicationName;
    }

    /// <summary>
    /// Null until the program has set it.
    /// </summary>
    public static ExecutionContext? Current { get; private set; }

    public string MachineName { get; }

    public int ProcessId { get; }

    public string ApplicationName { get; }

    internal static void SetCurrent()
    {
        using var process = System.Diagnostics.Process.GetCurrentProcess();
        string applicationName = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? process.ProcessName;
        Current = new ExecutionContext(Environment.MachineName, process.Id, applicationName);
    }

    public override string ToString() => $"{ApplicationName} ({ProcessId}) on {MachineName}";
}
