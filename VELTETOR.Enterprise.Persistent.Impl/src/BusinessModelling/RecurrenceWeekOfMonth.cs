/*
 * Which week of the month a recurrence uses, zero-based, with Last at 4.
 */
namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum RecurrenceWeekOfMonth
    {
        First = 0,
        Second = 1,
        Third = 2,
        Fourth = 3,
        Last = 4
    }
}
