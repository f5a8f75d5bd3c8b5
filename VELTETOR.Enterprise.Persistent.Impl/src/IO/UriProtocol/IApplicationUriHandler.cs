
/*
 * Implemented by handlers that act on an ApplicationUri passed to them.
 */
namespace VELTETOR.Enterprise.IO.UriProtocol
{
    public interface IApplicationUriHandler
    {
        void HandleApplicationUri(ApplicationUri applicationUri);
    }
}
