// Stand-in for MTConnect.Clients.Rest.MTConnectClient of MTConnect.NET (not served). Written from
// this project's callers only (004 MTClient derives from it; MTConnector calls GetProbeAsync,
// GetCurrentAsync and GetSampleAsync): the agent's REST requests {authority}/{device}/probe,
// /current and /sample over HTTP, answered as XML documents. A request that fails gives null, which
// MTConnector reports as an unavailable device.
using System.Xml;
using System.Xml.Linq;
using MTConnect.Devices;
using MTConnect.Streams;

namespace MTConnect.Clients.Rest;

/// <summary>Reads the documents of one MTConnect agent (and device) over HTTP.</summary>
public class MTConnectClient
{
    private static readonly HttpClient Http = new();

    public MTConnectClient(string authority, string device = null!, string documentFormat = "XML")
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(authority);
        if (!string.Equals(documentFormat ?? "XML", "XML", StringComparison.OrdinalIgnoreCase))
            throw new NotSupportedException($"Document format '{documentFormat}' is not supported; the agent is read as XML.");

        Authority = authority.Contains("://", StringComparison.Ordinal) ? authority.TrimEnd('/') : "http://" + authority.TrimEnd('/');
        Device = string.IsNullOrWhiteSpace(device) ? null : device.Trim();
    }

    /// <summary>Base address of the agent, e.g. http://host:5000.</summary>
    public string Authority { get; }

    /// <summary>Name or UUID of the device; null for all devices of the agent.</summary>
    public string? Device { get; }

    public async Task<IDevicesResponseDocument?> GetProbeAsync(CancellationToken cancellationToken = default)
    {
        var document = await GetDocumentAsync("probe", cancellationToken).ConfigureAwait(false);
        return document == null ? null : XmlDocuments.ReadDevices(document);
    }

    public async Task<IStreamsResponseDocument?> GetCurrentAsync(CancellationToken cancellationToken = default)
    {
        var document = await GetDocumentAsync("current", cancellationToken).ConfigureAwait(false);
        return document == null ? null : XmlDocuments.ReadStreams(document);
    }

    public async Task<IStreamsResponseDocument?> GetSampleAsync(CancellationToken cancellationToken = default)
    {
        var document = await GetDocumentAsync("sample", cancellationToken).ConfigureAwait(false);
        return document == null ? null : XmlDocuments.ReadStreams(document);
    }

    private async Task<XDocument?> GetDocumentAsync(string request, CancellationToken cancellationToken)
    {
        var url = Device == null ? $"{Authority}/{request}" : $"{Authority}/{Uri.EscapeDataString(Device)}/{request}";
        try
        {
            using var response = await Http.GetAsync(url, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                return null;
            await using var stream = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
            return await XDocument.LoadAsync(stream, LoadOptions.None, cancellationToken).ConfigureAwait(false);
        }
        catch (Exception ex) when (ex is HttpRequestException or XmlException
                                   || ex is TaskCanceledException && !cancellationToken.IsCancellationRequested)
        {
            return null;
        }
    }
}
