// Stands in for DevExpress.Persistent.Base.General.IEvent and IRecurrentEvent, written from this project's callers: a scheduler
// event whose type tells pattern from occurrence and whose recurrence rule is kept as XML.
namespace DevExpress.Persistent.Base.General
{
    /// <summary>A scheduler event (the business classes the scheduler shows implement it).</summary>
    public interface IEvent
    {
    }

    public interface IRecurrentEvent
    {
        /// <summary>The appointment type (see DevExpress.XtraScheduler.AppointmentType).</summary>
        int Type { get; set; }

        string RecurrenceInfoXml { get; set; }
    }
}
