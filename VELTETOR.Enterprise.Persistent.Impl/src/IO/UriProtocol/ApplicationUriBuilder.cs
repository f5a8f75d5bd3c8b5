using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using DevExpress.ExpressApp;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.IO.UriProtocol;

public class ApplicationUriBuilder
{
    public string UrlProtocol { get; }
    public UrlProtocolOperationType OperationType { get; }
    private Dictionary<string, string?> Parameters { get; }


    public ApplicationUriBuilder(UrlProtocolOperationType operationType)
    {
        OperationType = operationType;
        Parameters = new Dictionary<string, string?>();
        // The scheme is read once here, so a later ApplicationUri.ChangeUrlProtocol does not alter
        // this builder.
        UrlProtocol = ApplicationUri.GetRegisteredUrlProtocol();
    }

    public ApplicationUriBuilder(UrlProtocolOperationType operationType, string urlProtocol)
    {
        ElrivioArgumentException.ThrowIfNullOrWhiteSpace(urlProtocol, nameof(urlProtocol));

        UrlProtocol = urlProtocol.ToLowerInvariant();
        OperationType = operationType;
        Parameters = new Dictionary<string, string?>();
    }

    public void AddParameter(string key, string value)
    {
        ElrivioArgumentException.ThrowIfNull(key, nameof(key));
        Parameters[key] = value;
    }

    /// <summary>
    ///     Why this method and not just BuildUri? Default parameters must be handled differently in many cases.
    /// </summary>
    /// <param name="defaultParametr"></param>
    /// <param name="value"></param>
    public void AddParameter(UriProtocolDefaultParameter defaultParametr, string? value)
    {
        if (defaultParametr == UriProtocolDefaultParameter.ObjectId)
        {
            string? result = null;

            if (Guid.TryParse(value, out Guid guidTest))
                if (guidTest != Guid.Empty)
                    result = value;

            // A value that is not a non-empty Guid is stored as null, which also removes any
            // earlier ObjectId from the link; e.g. Guid.Empty and "abc" both leave it out.
            Parameters[defaultParametr.ToString().ToLowerInvariant()] = result;
        }
        else if (defaultParametr == UriProtocolDefaultParameter.TargetWindow)
        {
            // The default target window, matched ignoring case, is stored as null so it is left
            // out of the link; any other value, or null, is kept as given.
            Parameters[defaultParametr.ToString().ToLowerInvariant()] =
                value is null || !value.Equals(TargetWindow.Default.ToString(), StringComparison.InvariantCultureIgnoreCase)
                    ? value
                    : null;
        }
        else
        {
            Parameters[defaultParametr.ToString().ToLowerInvariant()] = value;
        }
    }

    /// <summary>
    /// Passes only the href of the generated anchor to Parse.
    /// </summary>
    public ApplicationUri? BuildUri(string linkText, bool showAsIcon = false)
    {
        string html = GenerateUrl(linkText, showAsIcon);
        // GenerateUrl always starts with the href, and URL-encoding turns quotes in keys and
        // values into %22, so the capture ends at the closing quote of the href.
        string href = Regex.Match(html, "^<a href=\"([^\"]*)\"").Groups[1].Value;
        return ApplicationUri.Parse(href);
    }


    public string GenerateUrl(string linkText, bool showAsIcon = false)
    {
        StringBuilder sb = new();
        sb.Append("<a href=\"");
        sb.Append(UrlProtocol);
        sb.Append("://");
        sb.Append(OperationType.ToString().ToLowerInvariant());
        sb.Append('/');
        sb.Append('?');

        #region ADD PARAMETERS

        if (Parameters.Count > 0)
        {
            var firstParameterAdded = true;

            foreach (KeyValuePair<string, string?> parameter in Parameters.Where(x => x.Value is not null))
            {
                // A separator goes before every written pair but the first, so skipped null values
                // leave no stray '&'.
                if (firstParameterAdded) firstParameterAdded = false;
                else sb.Append('&');

                sb.Append(HttpUtility.UrlEncode(parameter.Key));
                sb.Append('=');
                sb.Append(HttpUtility.UrlEncode(parameter.Value));
            }
        }

        #endregion

        #region ADD TEXT AND CLOSE HREF

        sb.Append("\" title=");
        sb.Append('"');

        // Non-greedy tag removal, e.g. "<b>Order</b> 5" becomes "Order 5" before attribute
        // encoding.
        string title = Regex.Replace(linkText, "<.*?>", string.Empty);

        sb.Append(HttpUtility.HtmlAttributeEncode(title));
        sb.Append('"');
        sb.Append('>');

        if (showAsIcon)
        {
            // Puts a space before each capital, trims, and joins with hyphens, so an operation
            // name such as OpenDetailView becomes open-detail-view.
            string iconName = string.Concat(OperationType.ToString().Select(p => char.IsUpper(p) ? " " + p : p.ToString())).Trim().Replace(" ", "-").ToLowerInvariant();
            string iconHtml = string.Format("<span class=\"icon {0}\" ></span>", iconName);
            sb.Append(iconHtml);
        }
        else
        {
            sb.Append(linkText);
        }

        sb.Append("</a>");

        #endregion

        return sb.ToString();
    }
}
