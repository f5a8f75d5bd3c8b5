/*
 * Tokenizes one line of C# with the DevExpress C# token helper. When the line starts with a using
 * or namespace keyword and has more tokens, every categorized token after that keyword is
 * recategorized as Text, so the names that follow get the Text style instead of keyword or
 * identifier colors.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Editors.CodeEditor.CSharp;

using DevExpress.CodeParser;
using DevExpress.CodeParser.CSharp;

public class CSharpTokenParser : ITokenParser
{
    public TokenCollection GetTokens(String? line)
    {
        var result = CSharpTokensHelper.GetTokens(line);

        // A lone keyword has nothing after it to recategorize, so at least two tokens are
        // required.
        if (result != null && result.Count > 1)
        {
            if (result[0] is CategorizedToken firstWord)
            {
                if (firstWord.Category == TokenCategory.Keyword)
                {
                    if (firstWord.Value == "using" || firstWord.Value == "namespace")
                    {
                        for (var i = 1; i < result.Count; i++)
                        {
                            if (result[i] is CategorizedToken tokenPart)
                            {
                                tokenPart.Category = TokenCategory.Text;
                            }
                        }
                    }
                }
            }
        }
        return result;
    }
}
