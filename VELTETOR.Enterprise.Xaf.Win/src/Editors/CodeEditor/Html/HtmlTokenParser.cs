/*
 * Tokenizes one line of HTML by passing it straight to the DevExpress HTML token helper.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Editors.CodeEditor.Html;

using DevExpress.CodeParser;
using DevExpress.CodeParser.Html;

public class HtmlTokenParser : ITokenParser
{
    public TokenCollection GetTokens(String? line)
    {
        return HtmlTokensHelper.GetTokens(line);
    }
}
