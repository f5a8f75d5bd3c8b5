/*
 * Severity of a message written to the installer log.
 */
namespace Installer.Framework
{
    public enum LogMessageType
    {
        Info,
        Warning,
        Error
    }
}
