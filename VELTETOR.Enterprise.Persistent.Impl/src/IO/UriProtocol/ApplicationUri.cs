/*
 * Parses a custom-scheme URI into an operation and its query parameters, and holds the one scheme
 * the application treats as its own. Parse(string) checks and converts the text, then hands off to
 * Parse(Uri). Parse(Uri) reads the host as the operation name and the query as parameters. Both
 * return an object even for bad input, with Uri left null, so callers test IsValidUri and
 * IsValidApplicationProtocol. The scheme is static, shared process-wide, and also read by
 * ApplicationUriBuilder.
 */
using System.Collections.Specialized;
using System.Web;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.IO.UriProtocol;

public class ApplicationUri
{
    /// <summary>
    /// One value for all instances and builders; ChangeUrlProtocol replaces it in lowercase.
    /// </summary>
    private static string URL_PROTOCOL = "elrivio";

    /// <summary>
    /// Scheme comparison ignores case, so an uppercase scheme in incoming text still matches.
    /// </summary>
    public bool IsValidApplicationProtocol =>
        Uri is not null
        && Uri.Scheme.Equals(GetRegisteredUrlProtocol(), StringComparison.InvariantCultureIgnoreCase);

    public bool IsValidUri => Uri is not null;

    public Uri? Uri { get; private set; }
    public UrlProtocolOperationType OperationType { get; private set; }
    private NameValueCollection? QueryParameters { get; set; }

    public string? GetParameterValue(string parameter)
    {
        return this.QueryParameters[parameter];
    }

    public string? GetParameterValue(UriProtocolDefaultParameter defaultParameter)
    {
        // Keys are the lowercased enum name, the same form ApplicationUriBuilder writes, e.g.
        // ObjectId is looked up as "objectid".
        return this.QueryParameters[defaultParameter.ToString().ToLowerInvariant()];
    }

    public static void ChangeUrlProtocol(string urlProtocol)
    {
        URL_PROTOCOL = urlProtocol.ToLowerInvariant();
    }

    public static string GetRegisteredUrlProtocol()
    {
        return URL_PROTOCOL;
    }

    public static ApplicationUri? Parse(string? uri)
    {
        Uri? result = null;

        if (!string.IsNullOrWhiteSpace(uri) && StringUtils.IsValidUri(uri))
            try
            {
                result = new Uri(uri);
            }
            catch
            {
                // ignored
            }

        return Parse(result);
    }

    public static ApplicationUri? Parse(Uri? uri)
    {
        var parsedApplicationUri = new ApplicationUri();

        if (uri is not null)
        {
            parsedApplicationUri.QueryParameters = HttpUtility.ParseQueryString(uri.Query);

            UrlProtocolOperationType operationType = UrlProtocolOperationType.NotSupported;

            Enum.TryParse(uri.Host, true, out operationType);

            parsedApplicationUri.OperationType = operationType;
            parsedApplicationUri.Uri = uri;
        }

        return parsedApplicationUri;
    }

    public static string? GetDefaultParameterName(UriProtocolDefaultParameter parameter)
    {
        return parameter.ToString().ToLowerInvariant();
    }
}
