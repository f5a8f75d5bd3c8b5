/*
 * Splits code highlighting into two steps: ITokenParser turns one line into tokens, and
 * ITokenHighlighter styles them per TokenCategory inside a TextEdit custom-highlight event.
 */
using System.Collections.Generic;
using DevExpress.CodeParser;
using DevExpress.XtraEditors;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.CodeEditor
{

    public interface ITokenParser
    {
        TokenCollection GetTokens(string line);
    }

    public interface ITokenHighlighter
    {
        void HighlightTokens(TokenCollection collection, IReadOnlyDictionary<TokenCategory, CodeStyle> styles, TextEditCustomHighlightTextEventArgs e);
    }

}
