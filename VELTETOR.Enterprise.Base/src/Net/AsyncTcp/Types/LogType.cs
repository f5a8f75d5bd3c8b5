namespace VELTETOR.Enterprise.Net.AsyncTcp.Types
{
    /// <summary>
    /// Severity of library log entries; values rise with severity from Info at 1 to Fatal at 5, so
    /// comparisons by number are possible.
    /// </summary>
    public enum LogType
    {
        /// <summary>
        /// <para>Information messages</para>
        /// <para>Examples: Server Start, Client Connection...</para>
        /// </summary>
        Info = 1,
        /// <summary>
        /// <para>Used to debug the Async TCP (lib) functionabilities</para>
        /// <para>Examples: Client send no data...</para>
        /// </summary>
        Debug = 2,
        /// <summary>
        /// <para>Serious errors, but still the application can continue</para>
        /// <para>Examples: Client Connection Exception...</para>
        /// </summary>
        Warn = 3,
        /// <summary>
        /// <para>Error messages from this library are related to the library</para>
        /// <para>Examples: Connecting time out, Exception on a method...</para>
        /// </summary>
        Error = 4,
        /// <summary>
        /// <para>Critical errors which cause the application to end</para>
        /// <para>Examples: Not used for this project</para>
        /// </summary>
        Fatal = 5
    }
}
