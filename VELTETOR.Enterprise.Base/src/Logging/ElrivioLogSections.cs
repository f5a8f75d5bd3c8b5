/*
 * Defines a fixed set of named log sections, each an EventId that ElrivioLogger.CreateLogSection
 * builds from a text label, so callers can tag log entries by subsystem through a shared static
 * property.
 */
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.Logging
{
    /// <summary>
    /// Getter-only auto-properties with initializers are set once, in declaration order, when the
    /// class is first used, so each label's CreateLogSection call runs just once per process.
    /// </summary>
    public static class ElrivioLogSections
    {
        public static EventId NOTIFICATION_SYSTEM { get; } = ElrivioLogger.CreateLogSection("Notification-System");
        public static EventId DMS { get; } = ElrivioLogger.CreateLogSection("DMS");
        public static EventId EMAILS { get; } = ElrivioLogger.CreateLogSection("Emails");
        public static EventId REPORT_DELIVERY { get; } = ElrivioLogger.CreateLogSection("Report-Delivery");
        public static EventId DATABASE_MAINTENANCE { get; } = ElrivioLogger.CreateLogSection("Database-Maintenance");
        public static EventId DATA_VALIDATION { get; } = ElrivioLogger.CreateLogSection("Data-Validation");
        /// <summary>
        /// The label passed here differs from the property name, so logs show "DevExpress-Tracing"
        /// rather than DX_TRACING.
        /// </summary>
        public static EventId DX_TRACING { get; } = ElrivioLogger.CreateLogSection("DevExpress-Tracing");
        public static EventId SECURITY { get; } = ElrivioLogger.CreateLogSection("Security");
        public static EventId DATABASE_BUILDER { get; } = ElrivioLogger.CreateLogSection("Database-Builder");
        public static EventId SCRIPTING { get; } = ElrivioLogger.CreateLogSection("Scripting");
        public static EventId DOCUMENTATION { get; } = ElrivioLogger.CreateLogSection("Documentation");
        public static EventId WEBAPI { get; } = ElrivioLogger.CreateLogSection("WebApi");
        public static EventId AI { get; } = ElrivioLogger.CreateLogSection("AI");
        public static EventId CUSTOM_PROPERTIES { get; } = ElrivioLogger.CreateLogSection("Custom-Properties");
        /// <summary>
        /// A new section is added by appending another property with its own label.
        /// </summary>
        public static EventId WORKFLOW { get; } = ElrivioLogger.CreateLogSection("Workflow");
    }
}
