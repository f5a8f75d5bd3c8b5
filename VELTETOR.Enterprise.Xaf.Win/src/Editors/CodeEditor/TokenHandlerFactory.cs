/*
 * Chooses the token parser for an editor syntax and supplies the highlighter.
 * CreateTokenHighlighter ignores its argument and returns a new TokenHighlighter for every syntax.
 * CreateTokenParser returns a new parser per call. Any syntax without a case throws.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Editors.CodeEditor;

using DevExpress.CodeParser;
using VELTETOR.Enterprise.BusinessModelling.CodeManagement;
using VELTETOR.Enterprise.Xaf.Win.Editors.CodeEditor.CSharp;
using VELTETOR.Enterprise.Xaf.Win.Editors.CodeEditor.Html;
using VELTETOR.Enterprise.Xaf.Win.Editors.CodeEditor.PlainText;
using VELTETOR.Utils;

public static class TokenHandlerFactory
{
    public static ITokenHighlighter CreateTokenHighlighter(CodeEditorSyntax codeSyntax)
    {
        return new TokenHighlighter();
    }

    public static ITokenParser CreateTokenParser(CodeEditorSyntax codeSyntax)
    {
        switch (codeSyntax)
        {
            case CodeEditorSyntax.PlainText:
                {
                    return new PlainTextTokenParser();
                }
            case CodeEditorSyntax.Html:
                {
                    return new HtmlTokenParser();
                }
            case CodeEditorSyntax.CSharp:
                {
                    return new CSharpTokenParser();
                }
            // CustomPermissions text is tokenized as HTML, the same way as the Html syntax.
            case CodeEditorSyntax.CustomPermissions:
                {
                    return new HtmlTokenParser();
                }
            case CodeEditorSyntax.JavaScript:
                {
                    return new JavasSriptTokenParser();
                }
            default:
                // Reached for every enum value without a case above, including integers cast to
                // CodeEditorSyntax.
                throw ElrivioNotSupportedException.Create(codeSyntax);
        }
    }
}
