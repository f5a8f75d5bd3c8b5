namespace VELTETOR.Utils.IO;

/// <summary>
/// Coloured text output of a program (the console of a console application, a trace...), used by code
/// that reports progress without knowing where it goes.
/// </summary>
public interface IStandardOutput
{
    void WriteDebug(string message);

    void WriteDebugLine(string message);

    void WriteInfo(string message);

    void WriteInfoLine(string message);

    void WriteWarning(string message);

    void WriteWarningLine(string message);

    void WriteError(string message);

    void WriteErrorLine(string message);

    void Write(string message, StandardOutputColor color);

    void WriteLine(string message, StandardOutputColor color);

    void WriteEmptyLine();
}
