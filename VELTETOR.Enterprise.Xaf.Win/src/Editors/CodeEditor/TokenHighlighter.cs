/*
 * Colors each token by looking up its category in the style table and highlighting the token's
 * start and length in that color. Tokens whose category has no entry, whose color is Empty, or
 * whose length is zero are skipped. A null or empty collection or table does nothing.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Editors.CodeEditor;

using DevExpress.CodeParser;
using DevExpress.XtraEditors;

internal sealed class TokenHighlighter : ITokenHighlighter
{
    public void HighlightTokens(TokenCollection collection, IReadOnlyDictionary<TokenCategory, CodeStyle> styles, TextEditCustomHighlightTextEventArgs e)
    {
        if (collection != null && collection.Count > 0 && styles != null && styles.Count > 0)
        {
            foreach (CategorizedToken token in collection)
            {
                CodeStyle style;
                if (styles.TryGetValue(token.Category, out style) && style.ForeColor != Color.Empty && token.Length > 0)
                {
                    e.HighlightRange(token.StartPosition, token.Length, style.ForeColor);
                }
            }
        }
    }
}
