using System.Diagnostics;

namespace VELTETOR.Utils.IO;

/// <summary>
/// <see cref="IStandardOutput"/> that writes to <see cref="Trace"/>: debug and info texts as plain
/// trace lines, warnings and errors as trace warnings and errors. Colours are not kept.
/// </summary>
public class StandardTraceOtutput : IStandardOutput
{
    public void WriteDebug(string message) => Trace.Write(message);

    public void WriteDebugLine(string message) => Trace.WriteLine(message);

    public void WriteInfo(string message) => Trace.Write(message);

    public void WriteInfoLine(string message) => Trace.TraceInformation(message);

    public void WriteWarning(string message) => Trace.Write(message);

    public void WriteWarningLine(string message) => Trace.TraceWarning(message);

    public void WriteError(string message) => Trace.Write(message);

    public void WriteErrorLine(string message) => Trace.TraceError(message);

    public void Write(string message, StandardOutputColor color) => Trace.Write(message);

    public void WriteLine(string message, StandardOutputColor color) => Trace.WriteLine(message);

    public void WriteEmptyLine() => Trace.WriteLine(string.Empty);
}
