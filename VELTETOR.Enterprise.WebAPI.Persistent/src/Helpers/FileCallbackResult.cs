using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;

namespace VELTETOR.Enterprise.WebAPI.Persistent.Helpers;

/// <summary>
/// File answer whose content a callback writes straight into the response body, so large content
/// is streamed in batches instead of being loaded whole.
/// </summary>
public class FileCallbackResult : FileResult
{
    private readonly Func<Stream, ActionContext, Task> callback;

    public FileCallbackResult(string contentType, Func<Stream, ActionContext, Task> callback)
        : base(contentType)
    {
        ArgumentNullException.ThrowIfNull(callback);
        this.callback = callback;
    }

    public override Task ExecuteResultAsync(ActionContext context)
    {
        var response = context.HttpContext.Response;
        response.ContentType = ContentType;
        if (!string.IsNullOrEmpty(FileDownloadName))
        {
            var contentDisposition = new ContentDispositionHeaderValue("attachment");
            contentDisposition.SetHttpFileName(FileDownloadName);
            response.Headers[HeaderNames.ContentDisposition] = contentDisposition.ToString();
        }
        return callback(response.Body, context);
    }
}
