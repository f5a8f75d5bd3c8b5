/*
 * Builds context help URLs from the application options, either a general URL or the URL of a
 * named page.
 */
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;

namespace VELTETOR.Enterprise.Xaf.Code.ContextHelp
{
    public interface IContextHelpManager
    {
        ContextHelpUrl GenerateUrl(IElrivioModelOptions modelOptions);
        ContextHelpUrl GeneratePageUrl(IElrivioModelOptions modelOptions, string pageName);
    }
}
