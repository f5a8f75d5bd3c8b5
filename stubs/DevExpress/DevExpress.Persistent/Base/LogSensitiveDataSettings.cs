// Stands in for DevExpress.Persistent.Base.LogSensitiveDataSettings (which traced messages may keep sensitive data even
// when Tracing.LogSensitiveData is off), written from this project's callers.
namespace DevExpress.Persistent.Base
{
    public static class LogSensitiveDataSettings
    {
        /// <summary>Whether the message of a failed shortcut keeps the shortcut's object key.</summary>
        public static bool ShortcutProcessingException { get; set; }
    }
}
