/*
 * Tokenizes one line of JavaScript by passing it straight to the DevExpress JavaScript token
 * helper.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Editors.CodeEditor.CSharp;

using DevExpress.CodeParser;
using DevExpress.CodeParser.JavaScript;

public class JavasSriptTokenParser : ITokenParser
{
    public TokenCollection GetTokens(String? line)
    {
        return JavaScriptTokensHelper.GetTokens(line);
    }
}
