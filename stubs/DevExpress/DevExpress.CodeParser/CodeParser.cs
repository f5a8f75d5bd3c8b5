// Stands in for DevExpress.CodeParser (the categorized tokens of one line of C#, JavaScript or HTML that the code
// editor colours), written from this project's callers (027 Editors/CodeEditor: CSharpTokenParser, HtmlTokenParser,
// JavasSriptTokenParser, TokenHighlighter, CodeStyle). A small regular-expression lexer per language.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace DevExpress.CodeParser
{
    public enum TokenCategory
    {
        Unknown, Text, Keyword, Identifier, Operator, PreprocessorKeyword, String, Number, Comment,
        HtmlElementName, HtmlServerSideScript, HtmlEntity, HtmlTag, HtmlString, HtmlComment, HtmlOperator,
        HtmlAttributeName, HtmlAttributeValue
    }

    public class Token
    {
        public Token(int startPosition, string value)
        {
            StartPosition = startPosition;
            Value = value;
        }

        public int StartPosition { get; }
        public string Value { get; }
        public int Length => Value?.Length ?? 0;
        public int EndPosition => StartPosition + Length;
    }

    public class CategorizedToken : Token
    {
        public CategorizedToken(int startPosition, string value, TokenCategory category) : base(startPosition, value) { Category = category; }
        public TokenCategory Category { get; set; }
    }

    public class TokenCollection : Collection<Token>
    {
    }

    /// <summary>Cuts a text into categorized tokens with one regular expression whose named groups are the categories; unmatched characters and white space give no token.</summary>
    internal sealed class RegexLexer
    {
        private readonly Regex regex;
        private readonly ISet<string> keywords;

        public RegexLexer(string pattern, IEnumerable<string> keywords)
        {
            regex = new Regex(pattern, RegexOptions.Compiled | RegexOptions.Singleline);
            this.keywords = new HashSet<string>(keywords ?? Enumerable.Empty<string>());
        }

        public TokenCollection GetTokens(string text)
        {
            var result = new TokenCollection();
            if (string.IsNullOrEmpty(text)) return result;
            foreach (Match match in regex.Matches(text))
            {
                var group = regex.GetGroupNames().Skip(1).Select(name => (name, match.Groups[name])).FirstOrDefault(g => g.Item2.Success && char.IsLetter(g.name[0]));
                if (group.name == null) continue;
                var category = (TokenCategory)System.Enum.Parse(typeof(TokenCategory), group.name);
                if (category == TokenCategory.Identifier && keywords.Contains(match.Value)) category = TokenCategory.Keyword;
                result.Add(new CategorizedToken(match.Index, match.Value, category));
            }
            return result;
        }
    }

    internal static class CLikeLexer
    {
        /// <summary>
        /// Without RegexOptions.Multiline, ^ matches only at the start of the text, so a directive
        /// is a PreprocessorKeyword only when the text begins with it; the DevExpress C# parser
        /// finds directives at the start of any line.
        /// </summary>
        public static RegexLexer Create(IEnumerable<string> keywords, bool preprocessor) => new RegexLexer(
            @"(?<Comment>//[^\n]*|/\*.*?(\*/|$))"
            + (preprocessor ? @"|(?<PreprocessorKeyword>^\s*#\s*\w+)" : "")
            + @"|(?<String>@?""(\\.|""""|[^""\\])*(""|$)|'(\\.|[^'\\])*('|$)|`[^`]*(`|$))"
            + @"|(?<Number>\b\d+(\.\d+)?([eE][+-]?\d+)?[fFdDmMlLuU]*\b|\b0[xX][0-9a-fA-F]+\b)"
            + @"|(?<Identifier>[@$]?[A-Za-z_][A-Za-z0-9_]*)"
            + @"|(?<Operator>[-+*/%=&|^!~<>?:;,.(){}\[\]]+)", keywords);
    }
}

namespace DevExpress.CodeParser.CSharp
{
    public static class CSharpTokensHelper
    {
        private static readonly RegexLexer Lexer = CLikeLexer.Create(new[]
        {
            "abstract", "as", "async", "await", "base", "bool", "break", "byte", "case", "catch", "char", "checked", "class", "const",
            "continue", "decimal", "default", "delegate", "do", "double", "else", "enum", "event", "explicit", "extern", "false",
            "finally", "fixed", "float", "for", "foreach", "get", "goto", "if", "implicit", "in", "int", "interface", "internal",
            "is", "lock", "long", "namespace", "new", "null", "object", "operator", "out", "override", "params", "private",
            "protected", "public", "readonly", "record", "ref", "return", "sbyte", "sealed", "set", "short", "sizeof", "static",
            "string", "struct", "switch", "this", "throw", "true", "try", "typeof", "uint", "ulong", "unchecked", "unsafe",
            "ushort", "using", "var", "virtual", "void", "volatile", "when", "where", "while", "yield"
        }, true);

        public static TokenCollection GetTokens(string code) => Lexer.GetTokens(code);
    }
}

namespace DevExpress.CodeParser.JavaScript
{
    public static class JavaScriptTokensHelper
    {
        private static readonly RegexLexer Lexer = CLikeLexer.Create(new[]
        {
            "async", "await", "break", "case", "catch", "class", "const", "continue", "debugger", "default", "delete", "do",
            "else", "export", "extends", "false", "finally", "for", "function", "if", "import", "in", "instanceof", "let", "new",
            "null", "of", "return", "super", "switch", "this", "throw", "true", "try", "typeof", "undefined", "var", "void",
            "while", "with", "yield"
        }, false);

        public static TokenCollection GetTokens(string code) => Lexer.GetTokens(code);
    }
}

namespace DevExpress.CodeParser.Html
{
    public static class HtmlTokensHelper
    {
        /// <summary>Comments, server-side blocks, entities, and inside tags the brackets, element names, attribute names,
        /// '=' and quoted values; text between tags gives no token.</summary>
        public static TokenCollection GetTokens(string html)
        {
            var result = new TokenCollection();
            if (string.IsNullOrEmpty(html)) return result;
            foreach (Match m in Outer.Matches(html))
            {
                if (m.Groups["comment"].Success) result.Add(new CategorizedToken(m.Index, m.Value, TokenCategory.HtmlComment));
                else if (m.Groups["script"].Success) result.Add(new CategorizedToken(m.Index, m.Value, TokenCategory.HtmlServerSideScript));
                else if (m.Groups["entity"].Success) result.Add(new CategorizedToken(m.Index, m.Value, TokenCategory.HtmlEntity));
                else if (m.Groups["tag"].Success) AddTag(result, m);
            }
            return result;
        }

        private static readonly Regex Outer = new Regex(
            @"(?<comment><!--.*?(-->|$))|(?<script><%.*?(%>|$))|(?<entity>&#?\w+;)|(?<tag></?(?<name>[\w:.-]+)(?<attrs>[^<>]*)/?>?)",
            RegexOptions.Compiled | RegexOptions.Singleline);

        private static readonly Regex Attribute = new Regex(
            @"(?<aname>[\w:.-]+)(\s*(?<eq>=)\s*(?<avalue>""[^""]*""?|'[^']*'?|[^\s""'>/]+))?", RegexOptions.Compiled);

        private static void AddTag(TokenCollection result, Match m)
        {
            var name = m.Groups["name"];
            result.Add(new CategorizedToken(m.Index, html(m.Value, 0, name.Index - m.Index), TokenCategory.HtmlTag));
            result.Add(new CategorizedToken(name.Index, name.Value, TokenCategory.HtmlElementName));
            var attrs = m.Groups["attrs"];
            foreach (Match a in Attribute.Matches(attrs.Value))
            {
                result.Add(new CategorizedToken(attrs.Index + a.Groups["aname"].Index, a.Groups["aname"].Value, TokenCategory.HtmlAttributeName));
                if (a.Groups["eq"].Success) result.Add(new CategorizedToken(attrs.Index + a.Groups["eq"].Index, "=", TokenCategory.HtmlOperator));
                if (a.Groups["avalue"].Success)
                {
                    var value = a.Groups["avalue"];
                    var category = value.Value.StartsWith("\"") || value.Value.StartsWith("'") ? TokenCategory.HtmlString : TokenCategory.HtmlAttributeValue;
                    result.Add(new CategorizedToken(attrs.Index + value.Index, value.Value, category));
                }
            }
            var end = attrs.Index + attrs.Length;
            if (end < m.Index + m.Length) result.Add(new CategorizedToken(end, html(m.Value, end - m.Index, m.Index + m.Length - end), TokenCategory.HtmlTag));
        }

        private static string html(string text, int start, int length) => text.Substring(start, length);
    }
}
