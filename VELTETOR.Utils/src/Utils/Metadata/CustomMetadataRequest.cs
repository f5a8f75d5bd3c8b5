namespace VELTETOR.Utils.Metadata
{
    /// <summary>
    /// Purpose of a request for <see cref="CustomMetadata"/> (or an object cache).
    /// </summary>
    public enum CustomMetadataRequest
    {
        /// <summary>
        /// Only reading; nothing is created, so the answer may be null.
        /// </summary>
        Read = 0,
        /// <summary>
        /// Read request of a view (same as <see cref="Read"/>).
        /// </summary>
        View = Read,
        /// <summary>
        /// Read request from outside the owner (same as <see cref="Read"/>).
        /// </summary>
        External = Read,
        /// <summary>
        /// Reading and writing.
        /// </summary>
        ReadWrite = 1,
        /// <summary>
        /// Request of the owner itself.
        /// </summary>
        FromSelf = 2,
        /// <summary>
        /// Request on behalf of the XPO dictionary.
        /// </summary>
        XpoDictionary = 3,
    }
}
