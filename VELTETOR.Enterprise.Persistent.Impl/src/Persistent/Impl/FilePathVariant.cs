/*
 * Path form to produce: local path, absolute path or absolute URI. LocalPath is also the Default.
 */
namespace VELTETOR.Enterprise.Persistent.Impl
{
    public enum FilePathVariant
    {
        LocalPath,
        AbsolutePath,
        AbsoluteUri,
        Default = LocalPath,
        OnlyAbsolutePath = AbsolutePath,
        CompleteAbsoluteURI = AbsoluteUri
    }
}
