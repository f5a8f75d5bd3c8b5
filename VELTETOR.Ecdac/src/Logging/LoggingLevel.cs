/*
 * Severity levels; NativeMethods.LogCallback maps native types 2, 3 and 4 onto the last three.
 */
namespace VELTETOR.Ecdac.Logging;

public enum LoggingLevel
{
    Debug,
    Info,
    Warning,
    Error,
    Fatal,
    ValueChange,
    Application,
    Dll
}
