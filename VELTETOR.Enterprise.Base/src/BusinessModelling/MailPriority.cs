namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Urgency ordering follows the numeric value: NonUrgent 0, Normal 1, Urgent 2.
    /// </summary>
    public enum MailPriority
    {
        //
        // Summary:
        //     The email has non urgent priority.
        NonUrgent = 0,
        //
        // Summary:
        //     The email has Normal priority.
        Normal = 1,
        //
        // Summary:
        //     The email has Urgent priority.
        Urgent = 2
    }
}
