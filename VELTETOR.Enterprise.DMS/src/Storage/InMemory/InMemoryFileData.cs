namespace VELTETOR.Enterprise.DMS.Storage.InMemory;

/// <summary>
/// In memory document storage data.
/// </summary>
internal class InMemoryFileData
{
    /// <summary>
    /// Content hash.
    /// </summary>
    public string ContentHash { get; set; }

    /// <summary>
    /// File content.
    /// </summary>
    public byte[] Content { get; set; }

    /// <summary>
    /// File media preview (like thumbnail).
    /// </summary>
    public byte[] Thumbnail { get; set; }

    /// <summary>
    /// Retention check requested
    /// </summary>
    public DateTime? RetentionCheckRequested { get; set; }
}
