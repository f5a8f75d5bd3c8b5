/*
 * Error report kinds numbered from 1; no member has the value 0.
 */
namespace VELTETOR.Enterprise.Core.ErrorReporter
{
    public enum ErrorReporterType
    {
        Feedback = 1,
        Error = 2,
        Info = 3,
        Exception = 4,
        Warning = 5,
        User = 6
    }
}
