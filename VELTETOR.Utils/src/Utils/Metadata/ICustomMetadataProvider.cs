namespace VELTETOR.Utils.Metadata
{
    /// <summary>
    /// An object that holds <see cref="CustomMetadata"/>; see <see cref="ICustomMetadataProviderExtension"/>.
    /// </summary>
    public interface ICustomMetadataProvider
    {
        /// <summary>
        /// Returns the metadata. A read request may get null when there is none yet; a read/write request
        /// gets an instance (created when missing) or the caller fails.
        /// </summary>
        CustomMetadata GetCustomMetadata(CustomMetadataRequest request);
    }
}
