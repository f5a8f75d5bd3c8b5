/*
 * Talks to a ZAPSI device over HTTP, addressing files under the /log/ path of the device URL. It
 * downloads a file as text and parses each line into analog or digital items, or deletes a file.
 * All requests go through SendHttpRequestAsync, which turns a non-success status into
 * HttpRequestException. The public operations wrap transport, status and cancellation errors in
 * DeviceCommunicationException, while line parsing errors pass through unwrapped.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using VELTETOR.BOMES.Exceptions;
using VELTETOR.BOMES.Interoperability.BomesConnector.Zapsi.FileTypes;

#endregion

namespace VELTETOR.BOMES.Interoperability.BomesConnector.Zapsi
{
public class ZapsiClient : IDisposable
{
    #region Properties

    private HttpClient HttpClient { get; set; }

    private Uri DeviceUri { get; }

    #endregion

    #region Constructors

    public ZapsiClient(string deviceUrl, TimeSpan timeout)
    {
        this.DeviceUri = new Uri(deviceUrl);

        // Proxy use is turned off, so requests go straight to the device address.
        HttpClientHandler handler = new HttpClientHandler { Proxy = null, UseProxy = false };

        // Passing true makes disposing the HttpClient also dispose the handler; the timeout bounds
        // each request.
        this.HttpClient = new HttpClient(handler, true);
        this.HttpClient.Timeout = timeout;
    }

    #endregion

    #region Methods

    #region Private Methods

    /// <summary>
    /// TrimEnd keeps a single slash whether or not the device URL ends in '/'; both forms plus
    /// "a.txt" end in "/log/a.txt".
    /// </summary>
    private string CreateRequestUriString(string fileName) => this.DeviceUri.AbsoluteUri.TrimEnd('/') + "/log/" + fileName;

    #endregion

    #region IDisposable Members

    /// <summary>
    /// Setting the field to null makes a second Dispose do nothing; the client cannot send requests
    /// afterwards.
    /// </summary>
    public void Dispose()
    {
        if (this.HttpClient != null)
        {
            this.HttpClient.Dispose();
            this.HttpClient = null;
        }

        GC.SuppressFinalize(this);
    }

    #endregion

    private async Task<HttpResponseMessage> SendHttpRequestAsync(
        string fileName, HttpMethod method, CancellationToken cancellationToken = default)
    {
        var requestUriString = this.CreateRequestUriString(fileName);

        using HttpRequestMessage httpRequestMessage = new HttpRequestMessage(method, requestUriString);
        var responseMessage = await this.HttpClient.SendAsync(httpRequestMessage, cancellationToken);

        if (!responseMessage.IsSuccessStatusCode)
        {
            throw new HttpRequestException($"{responseMessage.StatusCode}");
        }

        return responseMessage;
    }

    public async Task RemoveFileAsync(string fileName, CancellationToken cancellationToken = default)
    {
        try
        {
            // Send HTTP DELETE request
            using var responseMessage =
                await this.SendHttpRequestAsync(fileName, HttpMethod.Delete, cancellationToken);
        }
        catch (Exception ex)
        {
            throw new DeviceCommunicationException("Unable to delete file from ZAPSI device (" + fileName + ").", ex);
        }
    }

    /// <summary>
    /// Returns the whole response body as a string, and the response is disposed only after the
    /// body has been read.
    /// </summary>
    private async Task<string> DownloadFileContentAsync(string fileName, CancellationToken cancellationToken = default)
    {
        string result = null;

        try
        {
            // Send HTTP GET request
            using var responseMessage =
                await this.SendHttpRequestAsync(fileName, HttpMethod.Get, cancellationToken);

            result = await responseMessage.Content.ReadAsStringAsync(cancellationToken);
        }
        catch (Exception ex)
        {
            throw new DeviceCommunicationException(
                "Unable to download file from ZAPSI device (" + fileName + ").", ex);
        }

        return result;
    }

    public async Task<IReadOnlyList<AnalogFileItem>> DownloadAnalogFileContentAsync(string fileName, CancellationToken cancellationToken = default)
    {
        List<AnalogFileItem> resultAnalogItems = [];

        var responseString = await this.DownloadFileContentAsync(fileName, cancellationToken);

        if (!string.IsNullOrWhiteSpace(responseString))
        {
            // Lines are split on the running platform's Environment.NewLine and empty lines are
            // dropped. A malformed line makes the item constructor throw, so no partial list is
            // returned.
            foreach (var line in
                     responseString.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
            {
                resultAnalogItems.Add(new AnalogFileItem(line));
            }
        }

        return resultAnalogItems;
    }

    public async Task<IReadOnlyList<DigitalFileItem>> DownloadDigitalFileContentAsync(string fileName, CancellationToken cancellationToken = default)
    {
        List<DigitalFileItem> resultDigitalItems = [];

        var responseString = await this.DownloadFileContentAsync(fileName, cancellationToken);

        if (!string.IsNullOrWhiteSpace(responseString))
        {
            // Splitting and all-or-nothing parsing work as in the analog download, with each line
            // read as digital states.
            foreach (var line in
                     responseString.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
            {
                resultDigitalItems.Add(new DigitalFileItem(line));
            }
        }

        return resultDigitalItems;
    }

    #endregion
}
} // namespace VELTETOR.BOMES.Interoperability.BomesConnector.Zapsi
