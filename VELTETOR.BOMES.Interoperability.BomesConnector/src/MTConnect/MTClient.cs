/*
 * Forwards the agent authority, optional device and document format (XML by default) unchanged to
 * the REST MTConnect client base.
 */
using MTConnect.Clients.Rest;
using Microsoft.Extensions.Logging;
using LibUA;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.MTConnect
{
    public class MTClient : MTConnectClient
    {
        public MTClient(string authority, string device = null, string documentFormat = "XML") : base(authority, device, documentFormat)
        { }
    }
}
