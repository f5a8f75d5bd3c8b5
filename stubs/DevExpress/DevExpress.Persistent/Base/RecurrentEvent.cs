// Stands in for DevExpress.Persistent.Base.General.IRecurrentEvent, written from this project's callers: a scheduler
// event whose type tells pattern from occurrence and whose recurrence rule is kept as XML.
namespace DevExpress.Persistent.Base.General
{
    public interface IRecurrentEvent
    {
        /// <summary>The appointment type (see DevExpress.XtraScheduler.AppointmentType).</summary>
        int Type { get; set; }

        string RecurrenceInfoXml { get; set; }
    }
}
