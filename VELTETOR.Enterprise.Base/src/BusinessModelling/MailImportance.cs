namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// The values match the member order Low &lt; Normal &lt; High, so they can be compared
    /// numerically.
    /// </summary>
    public enum MailImportance
    {
        //
        // Summary:
        //     The email has low importance.
        Low = 0,
        //
        // Summary:
        //     The email has normal importance.
        Normal = 1,
        //
        // Summary:
        //     The email has high importance.
        High = 2
    }
}
