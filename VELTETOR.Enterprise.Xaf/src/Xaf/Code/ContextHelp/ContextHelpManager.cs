/*
 * Builds help links from the ConfluenceUrl model option. GenerateUrl returns that base URL, while
 * GeneratePageUrl appends a page id that the subclass's FindPageId looks up by page name. Both
 * fall back to a ContextHelpUrl carrying a localized invalid-link error. The static Create
 * overloads choose the concrete manager: one for a flat name-to-id map, another for a map nested
 * one string level deeper. ContextHelpUrl holds either a non-blank URL with IsValid true, or an
 * error with IsValid false.
 */
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Code.ContextHelp;

public abstract class ContextHelpManager : IContextHelpManager
{
    protected const string CONFLUENCE_PAGE_BY_ID_STRING_FORMAT = "pages/{0}";
    
    public ContextHelpUrl GenerateUrl(IElrivioModelOptions modelOptions)
    {
        ElrivioArgumentException.ThrowIfNull(modelOptions, nameof(modelOptions));
        
        if (!string.IsNullOrWhiteSpace(modelOptions.ConfluenceUrl))
        {
            // Backslashes become forward slashes so that path-style separators in the setting
            // still form a URL.
            return new ContextHelpUrl(modelOptions.ConfluenceUrl.Replace('\\', '/'));
        }

        return CreateError();
    }

    public ContextHelpUrl GeneratePageUrl(IElrivioModelOptions modelOptions, string pageName)
    {
        ElrivioArgumentException.ThrowIfNull(modelOptions, nameof(modelOptions));

        // The `is var pageId` pattern always matches, so HasValue is the real test. FindPageId
        // runs only after both strings have been checked as non-blank.
        if (!string.IsNullOrWhiteSpace(pageName) && !string.IsNullOrWhiteSpace(modelOptions.ConfluenceUrl) && 
            FindPageId(pageName) is var pageId && pageId.HasValue)
        {
            // A page id of 42 gives "pages/42".
            var confluenceIdString = string.Format(CONFLUENCE_PAGE_BY_ID_STRING_FORMAT, pageId.GetValueOrDefault());
            // Path.Combine adds the platform separator only when the base does not already end
            // with one. On Windows, "base" plus "pages/42" gives "base\pages/42", which the next
            // line turns into "base/pages/42".
            confluenceIdString = Path.Combine(modelOptions.ConfluenceUrl, confluenceIdString);
            confluenceIdString = confluenceIdString.Replace('\\', '/');

            return new ContextHelpUrl(confluenceIdString);
        }

        return CreateError();
    }

    private ContextHelpUrl CreateError()
    {
        return new ContextHelpUrl(new ErrorMessage
        {
            Subject = LocalizationResource.InvalidLink,
            Message = LocalizationResource.WeApologizeButTheLinkYouUsedIsNoLongerValid
        });
    }

    public static IContextHelpManager Create(Dictionary<string, int> dictionary)
    {
        return new InvariantContextHelpManager(dictionary);
    }

    public static IContextHelpManager Create(Dictionary<string, Dictionary<string, int>> localizedDictionary)
    {
        return new LocalizableContextHelpManager(localizedDictionary);
    }
    
    /// <summary>
    /// Returns null when the name has no known page, which sends GeneratePageUrl to its error
    /// result.
    /// </summary>
    protected abstract int? FindPageId(string pageName);
}

public class ContextHelpUrl
{
    public string? Url { get; }

    public bool IsValid { get; }

    public ErrorMessage? Error { get; }

    public ContextHelpUrl(string url)
    {
        ElrivioArgumentException.ThrowIfNullOrWhiteSpace(url, nameof(url));
        
        IsValid = true;
        Url = url;
    }

    /// <summary>
    /// Url stays null and IsValid stays false on this path.
    /// </summary>
    public ContextHelpUrl(ErrorMessage error)
    {
        ElrivioArgumentException.ThrowIfNull(error, nameof(error));

        Error = error;
    }
}
