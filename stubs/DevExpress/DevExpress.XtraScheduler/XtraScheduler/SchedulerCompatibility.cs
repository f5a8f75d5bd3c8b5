// Stands in for DevExpress.XtraScheduler.SchedulerCompatibility's process-wide setting, written from this project's
// callers.
namespace DevExpress.XtraScheduler
{
    public static class SchedulerCompatibility
    {
        /// <summary>Whether objects stored in scheduler XML (recurrence info and the like) are written as Base64 text.</summary>
        public static bool Base64XmlObjectSerialization { get; set; }
    }
}
