/*
 * Parser for plain text that finds no tokens: each call returns this instance's single empty
 * collection, so nothing gets highlighted.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Editors.CodeEditor.PlainText;

using DevExpress.CodeParser;

public class PlainTextTokenParser : ITokenParser
{
    public TokenCollection GetTokens(String? line)
    {
        return this.Empty;
    }

    private TokenCollection Empty
    {
        get;
    } = new();
}
