namespace VELTETOR.Enterprise.WebAPI.Persistent.Helpers;

/// <summary>
/// Checks on multipart requests.
/// </summary>
public static class MultipartRequestHelper
{
    /// <summary>
    /// True for a content type such as "multipart/form-data; boundary=...".
    /// </summary>
    public static bool IsMultipartContentType(string contentType)
        => !string.IsNullOrEmpty(contentType) && contentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase);
}
