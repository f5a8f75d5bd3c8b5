/*
 * Maps DevExpress token categories to foreground colors for the code editor. The nested General
 * and Html classes only give shorter names for TokenCategory values. CreateDefaultStyle builds the
 * table that the highlighter searches once per token.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Editors.CodeEditor;

using DevExpress.CodeParser;

public class CodeStyle
{
    public static class General
    {
        public static TokenCategory Text => TokenCategory.Text;
        public static TokenCategory Identifier => TokenCategory.Identifier;
        public static TokenCategory Keyword => TokenCategory.Keyword;
        public static TokenCategory Number => TokenCategory.Number;
        public static TokenCategory Operator => TokenCategory.Operator;
        public static TokenCategory PreprocessorKeyword => TokenCategory.PreprocessorKeyword;
        public static TokenCategory String => TokenCategory.String;
        public static TokenCategory Unknown => TokenCategory.Unknown;
        public static TokenCategory Comment => TokenCategory.Comment;
    }

    public static class Html
    {
        public static TokenCategory ElementName => TokenCategory.HtmlElementName;
        public static TokenCategory ServerSideScript => TokenCategory.HtmlServerSideScript;
        public static TokenCategory Entity => TokenCategory.HtmlEntity;
        public static TokenCategory Tag => TokenCategory.HtmlTag;
        public static TokenCategory String => TokenCategory.HtmlString;
        public static TokenCategory Comment => TokenCategory.HtmlComment;
        public static TokenCategory Operator => TokenCategory.HtmlOperator;
        public static TokenCategory AttributeName => TokenCategory.HtmlAttributeName;
        public static TokenCategory AttributeValue => TokenCategory.HtmlAttributeValue;
    }

    /// <summary>
    /// Color.Empty means "leave uncolored": the highlighter skips any category with this value.
    /// </summary>
    public Color ForeColor
    {
        get; set;
    }

    public CodeStyle(Color foreColor)
    {
        this.ForeColor = foreColor;
    }

    /// <summary>
    /// Returns a new dictionary on each call. Text is mapped to Color.Empty, and HtmlEntity and
    /// HtmlComment have no entry, so tokens in those three categories are never highlighted.
    /// Html.String, Html.Operator and the other Html names are separate categories from their
    /// General counterparts, so they keep their own colors.
    /// </summary>
    public static IReadOnlyDictionary<TokenCategory, CodeStyle> CreateDefaultStyle()
    {
        return new Dictionary<TokenCategory, CodeStyle>
        {
            [General.Text] = new(Color.Empty),
            [General.Identifier] = new(Color.BlueViolet),
            [General.Keyword] = new(Color.Blue),
            [General.Number] = new(Color.YellowGreen),
            [General.Operator] = new(Color.YellowGreen),
            [General.PreprocessorKeyword] = new(Color.Gray),
            [General.String] = new(Color.Brown),
            [General.Unknown] = new(Color.DarkGray),
            [General.Comment] = new(Color.DarkGreen),

            [Html.ElementName] = new(Color.Blue),
            [Html.Tag] = new(Color.Blue),
            [Html.AttributeName] = new(Color.Crimson),
            [Html.AttributeValue] = new(Color.Crimson),
            [Html.String] = new(Color.DarkGoldenrod),
            [Html.Operator] = new(Color.MediumPurple),
            [Html.ServerSideScript] = new(Color.Orange),
        };
    }
}
