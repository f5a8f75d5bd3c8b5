// Stand-in for DevExpress DevExpress.Data.Filtering.Helpers (criteria text parser), written from this project's callers only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using DevExpress.Data.Filtering.Exceptions;

namespace DevExpress.Data.Filtering.Helpers
{
    /// <summary>
    /// Recursive-descent parser for criteria text. Precedence, lowest first: Or (||), And (&amp;&amp;), Not (!),
    /// comparisons (= == &lt;&gt; != &lt; &gt; &lt;= &gt;= Like, Is [Not] Null, [Not] In (...), [Not] Between(a, b)),
    /// | ^ &amp;, + -, * / %, unary - + ~. Keywords ignore case.
    /// Operands: [A.B] or bare A.B paths (^. steps to the parent, &lt;Type&gt; segments up-cast, This is the object),
    /// [Coll][cond].Count()/Exists()/Sum(x)/Min(x)/Max(x)/Avg(x)/Single(x), [Coll][cond] (Exists), free joins
    /// [&lt;Type&gt;][cond]..., top-level Count()/Sum(x)..., functions (built-in names of <see cref="FunctionOperatorType"/>
    /// or custom names), ? and ?Name parameters, literals: 'text' (quote doubled), numbers with suffixes
    /// (L, m, f, d, s, us, b, sb, u, ul), #date#, {guid}, True, False, Null, user values ##Tag#Data#.
    /// </summary>
    internal sealed class CriteriaParser
    {
        readonly string text;
        readonly object[] parameters;
        readonly List<OperandValue> positional = new List<OperandValue>();
        int pos;

        CriteriaParser(string text, object[] parameters)
        {
            this.text = text;
            this.parameters = parameters ?? Array.Empty<object>();
        }

        public static CriteriaOperator Parse(string criteria, object[] parameters, out OperandValue[] criteriaParametersList)
        {
            if (string.IsNullOrWhiteSpace(criteria))
            {
                criteriaParametersList = Array.Empty<OperandValue>();
                return null;
            }
            var parser = new CriteriaParser(criteria, parameters);
            var result = parser.ParseExpression();
            parser.SkipWhitespace();
            if (!parser.AtEnd)
                throw parser.Error("Unexpected text '" + parser.Rest(20) + "'");
            criteriaParametersList = parser.positional.ToArray();
            return result;
        }

        #region Scanning

        bool AtEnd => pos >= text.Length;

        char Current => pos < text.Length ? text[pos] : '\0';

        char PeekAt(int offset) => pos + offset < text.Length ? text[pos + offset] : '\0';

        string Rest(int max) => text.Substring(pos, Math.Min(max, text.Length - pos));

        CriteriaParserException Error(string message) => new CriteriaParserException(message + " in criteria \"" + text + "\"", pos);

        void SkipWhitespace()
        {
            while (!AtEnd && char.IsWhiteSpace(text[pos]))
                pos++;
        }

        static bool IsIdentifierStart(char c) => char.IsLetter(c) || c == '_';

        static bool IsIdentifierChar(char c) => char.IsLetterOrDigit(c) || c == '_';

        /// <summary>Consumes the keyword (ignoring case) when it stands as a whole word at the current position.</summary>
        bool TryKeyword(string keyword)
        {
            SkipWhitespace();
            if (string.Compare(text, pos, keyword, 0, keyword.Length, StringComparison.OrdinalIgnoreCase) != 0)
                return false;
            if (pos + keyword.Length < text.Length && IsIdentifierChar(text[pos + keyword.Length]))
                return false;
            pos += keyword.Length;
            return true;
        }

        bool PeekKeyword(string keyword)
        {
            int saved = pos;
            bool found = TryKeyword(keyword);
            pos = saved;
            return found;
        }

        /// <summary>Consumes the symbol when it is at the current position.</summary>
        bool TrySymbol(string symbol)
        {
            SkipWhitespace();
            if (string.CompareOrdinal(text, pos, symbol, 0, symbol.Length) != 0)
                return false;
            pos += symbol.Length;
            return true;
        }

        void Expect(string symbol)
        {
            if (!TrySymbol(symbol))
                throw Error("'" + symbol + "' expected");
        }

        #endregion

        #region Operators

        CriteriaOperator ParseExpression() => ParseOr();

        CriteriaOperator ParseOr()
        {
            var first = ParseAnd();
            List<CriteriaOperator> operands = null;
            while (TryKeyword("Or") || TrySymbol("||"))
            {
                operands ??= new List<CriteriaOperator> { first };
                operands.Add(ParseAnd());
            }
            return operands == null ? first : new GroupOperator(GroupOperatorType.Or, operands);
        }

        CriteriaOperator ParseAnd()
        {
            var first = ParseNot();
            List<CriteriaOperator> operands = null;
            while (TryKeyword("And") || TrySymbol("&&"))
            {
                operands ??= new List<CriteriaOperator> { first };
                operands.Add(ParseNot());
            }
            return operands == null ? first : new GroupOperator(GroupOperatorType.And, operands);
        }

        CriteriaOperator ParseNot()
        {
            SkipWhitespace();
            if (TryKeyword("Not"))
                return new UnaryOperator(UnaryOperatorType.Not, ParseNot());
            if (Current == '!' && PeekAt(1) != '=')
            {
                pos++;
                return new UnaryOperator(UnaryOperatorType.Not, ParseNot());
            }
            return ParseComparison();
        }

        CriteriaOperator ParseComparison()
        {
            var left = ParseBitOr();
            while (true)
            {
                SkipWhitespace();
                if (TrySymbol("==") || TrySymbol("="))
                    left = new BinaryOperator(left, ParseBitOr(), BinaryOperatorType.Equal);
                else if (TrySymbol("<>") || TrySymbol("!="))
                    left = new BinaryOperator(left, ParseBitOr(), BinaryOperatorType.NotEqual);
                else if (TrySymbol("<="))
                    left = new BinaryOperator(left, ParseBitOr(), BinaryOperatorType.LessOrEqual);
                else if (TrySymbol(">="))
                    left = new BinaryOperator(left, ParseBitOr(), BinaryOperatorType.GreaterOrEqual);
                else if (TrySymbol("<"))
                    left = new BinaryOperator(left, ParseBitOr(), BinaryOperatorType.Less);
                else if (TrySymbol(">"))
                    left = new BinaryOperator(left, ParseBitOr(), BinaryOperatorType.Greater);
                else if (TryKeyword("Like"))
                    left = new BinaryOperator(left, ParseBitOr(), BinaryOperatorType.Like);
                else if (TryKeyword("Is"))
                {
                    bool negate = TryKeyword("Not");
                    if (!TryKeyword("Null"))
                        throw Error("'Null' expected after 'Is'");
                    CriteriaOperator isNull = new UnaryOperator(UnaryOperatorType.IsNull, left);
                    left = negate ? new UnaryOperator(UnaryOperatorType.Not, isNull) : isNull;
                }
                else
                {
                    int saved = pos;
                    bool negate = TryKeyword("Not");
                    if (TryKeyword("In"))
                    {
                        Expect("(");
                        var operands = new List<CriteriaOperator>();
                        if (!TrySymbol(")"))
                        {
                            do
                                operands.Add(ParseExpression());
                            while (TrySymbol(","));
                            Expect(")");
                        }
                        CriteriaOperator result = new InOperator(left, operands);
                        left = negate ? new UnaryOperator(UnaryOperatorType.Not, result) : result;
                    }
                    else if (TryKeyword("Between"))
                    {
                        Expect("(");
                        var begin = ParseExpression();
                        Expect(",");
                        var end = ParseExpression();
                        Expect(")");
                        CriteriaOperator result = new BetweenOperator(left, begin, end);
                        left = negate ? new UnaryOperator(UnaryOperatorType.Not, result) : result;
                    }
                    else
                    {
                        pos = saved;
                        return left;
                    }
                }
            }
        }

        CriteriaOperator ParseBitOr()
        {
            var left = ParseBitXor();
            while (true)
            {
                SkipWhitespace();
                if (Current == '|' && PeekAt(1) != '|')
                {
                    pos++;
                    left = new BinaryOperator(left, ParseBitXor(), BinaryOperatorType.BitwiseOr);
                }
                else
                    return left;
            }
        }

        CriteriaOperator ParseBitXor()
        {
            var left = ParseBitAnd();
            while (true)
            {
                SkipWhitespace();
                if (Current == '^' && PeekAt(1) != '.')
                {
                    pos++;
                    left = new BinaryOperator(left, ParseBitAnd(), BinaryOperatorType.BitwiseXor);
                }
                else
                    return left;
            }
        }

        CriteriaOperator ParseBitAnd()
        {
            var left = ParseAdditive();
            while (true)
            {
                SkipWhitespace();
                if (Current == '&' && PeekAt(1) != '&')
                {
                    pos++;
                    left = new BinaryOperator(left, ParseAdditive(), BinaryOperatorType.BitwiseAnd);
                }
                else
                    return left;
            }
        }

        CriteriaOperator ParseAdditive()
        {
            var left = ParseMultiplicative();
            while (true)
            {
                if (TrySymbol("+"))
                    left = new BinaryOperator(left, ParseMultiplicative(), BinaryOperatorType.Plus);
                else if (TrySymbol("-"))
                    left = new BinaryOperator(left, ParseMultiplicative(), BinaryOperatorType.Minus);
                else
                    return left;
            }
        }

        CriteriaOperator ParseMultiplicative()
        {
            var left = ParseUnary();
            while (true)
            {
                if (TrySymbol("*"))
                    left = new BinaryOperator(left, ParseUnary(), BinaryOperatorType.Multiply);
                else if (TrySymbol("/"))
                    left = new BinaryOperator(left, ParseUnary(), BinaryOperatorType.Divide);
                else if (TrySymbol("%"))
                    left = new BinaryOperator(left, ParseUnary(), BinaryOperatorType.Modulo);
                else
                    return left;
            }
        }

        CriteriaOperator ParseUnary()
        {
            if (TrySymbol("-"))
            {
                var operand = ParseUnary();
                // A negated number literal stays a literal, so "-5" is the constant -5.
                if (operand is ConstantValue constant && TryNegate(constant.Value, out object negated))
                    return new ConstantValue(negated);
                return new UnaryOperator(UnaryOperatorType.Minus, operand);
            }
            if (TrySymbol("+"))
                return new UnaryOperator(UnaryOperatorType.Plus, ParseUnary());
            if (TrySymbol("~"))
                return new UnaryOperator(UnaryOperatorType.BitwiseNot, ParseUnary());
            return ParsePrimary();
        }

        static bool TryNegate(object value, out object negated)
        {
            switch (value)
            {
                case int i: negated = -i; return true;
                case long l: negated = -l; return true;
                case decimal m: negated = -m; return true;
                case double d: negated = -d; return true;
                case float f: negated = -f; return true;
                case short s: negated = (short)-s; return true;
                case sbyte sb: negated = (sbyte)-sb; return true;
                default: negated = null; return false;
            }
        }

        #endregion

        #region Operands

        CriteriaOperator ParsePrimary()
        {
            SkipWhitespace();
            if (AtEnd)
                throw Error("Operand expected at the end");
            char c = Current;
            switch (c)
            {
                case '(':
                    {
                        pos++;
                        var inner = ParseExpression();
                        Expect(")");
                        return inner;
                    }
                case '?':
                    {
                        pos++;
                        if (IsIdentifierStart(Current))
                            return new OperandParameter(ReadIdentifier());
                        var value = new OperandValue(positional.Count < parameters.Length ? parameters[positional.Count] : null);
                        positional.Add(value);
                        return value;
                    }
                case '\'':
                    return ParseString();
                case '#':
                    return PeekAt(1) == '#' ? ParseUserValue() : ParseDate();
                case '{':
                    return ParseGuid();
                case '[':
                    return ParseBracketed();
            }
            if (char.IsDigit(c) || (c == '.' && char.IsDigit(PeekAt(1))))
                return ParseNumber();
            if (IsIdentifierStart(c) || c == '^' || c == '<')
                return ParseBare();
            throw Error("Unexpected character '" + c + "'");
        }

        CriteriaOperator ParseString()
        {
            pos++; // opening quote
            var sb = new StringBuilder();
            while (true)
            {
                if (AtEnd)
                    throw Error("Unterminated string literal");
                char c = text[pos++];
                if (c == '\'')
                {
                    if (Current == '\'')
                    {
                        sb.Append('\'');
                        pos++;
                        continue;
                    }
                    break;
                }
                sb.Append(c);
            }
            // 'x'c is a char literal.
            if ((Current == 'c' || Current == 'C') && !IsIdentifierChar(PeekAt(1)) && sb.Length == 1)
            {
                pos++;
                return new ConstantValue(sb[0]);
            }
            return new ConstantValue(sb.ToString());
        }

        static readonly string[] dateFormats =
        {
            "yyyy-MM-dd", "yyyy-MM-dd HH:mm", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.FFFFFFF",
            "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy/MM/dd", "yyyy/MM/dd HH:mm:ss",
        };

        CriteriaOperator ParseDate()
        {
            int start = pos;
            pos++;
            int end = text.IndexOf('#', pos);
            if (end < 0)
                throw Error("Unterminated date literal");
            string content = text.Substring(pos, end - pos).Trim();
            pos = end + 1;
            if (DateTime.TryParseExact(content, dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out var exact))
                return new ConstantValue(exact);
            if (DateTime.TryParse(content, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out var loose))
                return new ConstantValue(loose);
            pos = start;
            throw Error("Invalid date literal #" + content + "#");
        }

        CriteriaOperator ParseGuid()
        {
            int end = text.IndexOf('}', pos);
            if (end < 0)
                throw Error("Unterminated guid literal");
            string content = text.Substring(pos + 1, end - pos - 1).Trim();
            if (!Guid.TryParse(content, out var guid))
                throw Error("Invalid guid literal {" + content + "}");
            pos = end + 1;
            return new ConstantValue(guid);
        }

        CriteriaOperator ParseUserValue()
        {
            pos += 2;
            int tagEnd = text.IndexOf('#', pos);
            if (tagEnd < 0)
                throw Error("Unterminated user value");
            string tag = text.Substring(pos, tagEnd - pos);
            pos = tagEnd + 1;
            var data = new StringBuilder();
            while (true)
            {
                if (AtEnd)
                    throw Error("Unterminated user value");
                char c = text[pos++];
                if (c == '#')
                {
                    if (Current == '#')
                    {
                        data.Append('#');
                        pos++;
                        continue;
                    }
                    break;
                }
                data.Append(c);
            }
            if (CriteriaOperator.TryUserValueParse(tag, data.ToString(), out object value))
                return new ConstantValue(value);
            if (tag == "TimeSpan" && TimeSpan.TryParseExact(data.ToString(), "c", CultureInfo.InvariantCulture, out var span))
                return new ConstantValue(span);
            throw Error("No handler reads the user value ##" + tag + "#" + data + "#");
        }

        CriteriaOperator ParseNumber()
        {
            int start = pos;
            while (char.IsDigit(Current))
                pos++;
            bool isReal = false;
            if (Current == '.' && char.IsDigit(PeekAt(1)))
            {
                isReal = true;
                pos++;
                while (char.IsDigit(Current))
                    pos++;
            }
            if ((Current == 'e' || Current == 'E') && (char.IsDigit(PeekAt(1)) || ((PeekAt(1) == '+' || PeekAt(1) == '-') && char.IsDigit(PeekAt(2)))))
            {
                isReal = true;
                pos += 2;
                while (char.IsDigit(Current))
                    pos++;
            }
            string number = text.Substring(start, pos - start);
            int suffixStart = pos;
            while (IsIdentifierChar(Current))
                pos++;
            string suffix = text.Substring(suffixStart, pos - suffixStart).ToLowerInvariant();
            var inv = CultureInfo.InvariantCulture;
            try
            {
                switch (suffix)
                {
                    case "":
                        if (isReal)
                            return new ConstantValue(double.Parse(number, NumberStyles.Float, inv));
                        if (int.TryParse(number, NumberStyles.Integer, inv, out int i))
                            return new ConstantValue(i);
                        if (long.TryParse(number, NumberStyles.Integer, inv, out long l))
                            return new ConstantValue(l);
                        return new ConstantValue(decimal.Parse(number, NumberStyles.Float, inv));
                    case "m": return new ConstantValue(decimal.Parse(number, NumberStyles.Float, inv));
                    case "f": return new ConstantValue(float.Parse(number, NumberStyles.Float, inv));
                    case "d": return new ConstantValue(double.Parse(number, NumberStyles.Float, inv));
                    case "l": return new ConstantValue(long.Parse(number, NumberStyles.Integer, inv));
                    case "s": return new ConstantValue(short.Parse(number, NumberStyles.Integer, inv));
                    case "us": return new ConstantValue(ushort.Parse(number, NumberStyles.Integer, inv));
                    case "b": return new ConstantValue(byte.Parse(number, NumberStyles.Integer, inv));
                    case "sb": return new ConstantValue(sbyte.Parse(number, NumberStyles.Integer, inv));
                    case "u": return new ConstantValue(uint.Parse(number, NumberStyles.Integer, inv));
                    case "ul":
                    case "lu": return new ConstantValue(ulong.Parse(number, NumberStyles.Integer, inv));
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                pos = start;
                throw Error("Invalid number literal " + number + suffix);
            }
            pos = suffixStart;
            throw Error("Unknown number suffix '" + suffix + "'");
        }

        string ReadIdentifier()
        {
            int start = pos;
            while (IsIdentifierChar(Current))
                pos++;
            return text.Substring(start, pos - start);
        }

        /// <summary>[Path], [^.Path], [&lt;Type&gt;] (a free join), each followed by an optional [condition] and .Aggregate(...).</summary>
        CriteriaOperator ParseBracketed()
        {
            int start = pos;
            pos++;
            int end = text.IndexOf(']', pos);
            if (end < 0)
                throw Error("Unterminated property name");
            string name = text.Substring(pos, end - pos).Trim();
            pos = end + 1;
            if (name.Length > 2 && name[0] == '<' && name[name.Length - 1] == '>')
                return ParseCollectionTail(null, name.Substring(1, name.Length - 2).Trim());
            if (name.Length == 0)
            {
                pos = start;
                throw Error("Empty property name");
            }
            return ParseCollectionTail(name, null);
        }

        /// <summary>A bare word: True/False/Null, a function call, a path A.B (possibly ending in .Aggregate(...)).</summary>
        CriteriaOperator ParseBare()
        {
            int start = pos;
            string path = ReadPath();
            if (path.Length == 0)
                throw Error("Unexpected character '" + Current + "'");
            if (path.IndexOf('.') < 0 && path.IndexOf('^') < 0 && path.IndexOf('<') < 0)
            {
                if (string.Equals(path, "True", StringComparison.OrdinalIgnoreCase))
                    return new ConstantValue(true);
                if (string.Equals(path, "False", StringComparison.OrdinalIgnoreCase))
                    return new ConstantValue(false);
                if (string.Equals(path, "Null", StringComparison.OrdinalIgnoreCase))
                    return new ConstantValue(null);
                if (IsReservedWord(path))
                {
                    pos = start;
                    throw Error("Operand expected, found '" + path + "'");
                }
                SkipWhitespace();
                if (Current == '(')
                    return ParseFunction(path);
            }
            else
            {
                // A.Items.Count() is the aggregate Count over the collection A.Items.
                int lastDot = path.LastIndexOf('.');
                SkipWhitespace();
                if (lastDot > 0 && Current == '(' && TryGetAggregate(path.Substring(lastDot + 1), out var aggregate))
                {
                    pos++;
                    return ParseAggregateArguments(new OperandProperty(path.Substring(0, lastDot)), null, aggregate, null);
                }
            }
            return ParseCollectionTail(path, null);
        }

        static bool IsReservedWord(string word)
        {
            switch (word.ToUpperInvariant())
            {
                case "AND":
                case "OR":
                case "NOT":
                case "IN":
                case "BETWEEN":
                case "IS":
                case "LIKE":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Reads a path of identifiers joined by dots; ^ steps to the parent, &lt;Type&gt; may open a segment.</summary>
        string ReadPath()
        {
            int start = pos;
            while (true)
            {
                if (Current == '^')
                {
                    pos++;
                }
                else
                {
                    if (Current == '<')
                    {
                        int close = text.IndexOf('>', pos);
                        if (close < 0 || close == pos + 1)
                            break;
                        for (int i = pos + 1; i < close; i++)
                        {
                            if (!IsIdentifierChar(text[i]) && text[i] != '.')
                                return text.Substring(start, pos - start);
                        }
                        pos = close + 1;
                    }
                    if (!IsIdentifierStart(Current))
                        break;
                    while (IsIdentifierChar(Current))
                        pos++;
                }
                if (Current == '.' && (IsIdentifierStart(PeekAt(1)) || PeekAt(1) == '^' || PeekAt(1) == '<'))
                {
                    pos++;
                    continue;
                }
                break;
            }
            return text.Substring(start, pos - start);
        }

        /// <summary>After a collection path or a free join: [condition], .Aggregate(...), or nothing.</summary>
        CriteriaOperator ParseCollectionTail(string path, string joinTypeName)
        {
            SkipWhitespace();
            CriteriaOperator condition = null;
            bool hasCondition = false;
            if (Current == '[')
            {
                pos++;
                hasCondition = true;
                if (!TrySymbol("]"))
                {
                    condition = ParseExpression();
                    Expect("]");
                }
            }
            SkipWhitespace();
            if (Current == '.')
            {
                int saved = pos;
                pos++;
                SkipWhitespace();
                string name = ReadIdentifier();
                SkipWhitespace();
                if (Current == '(' && TryGetAggregate(name, out var aggregate))
                {
                    pos++;
                    var collection = path == null ? null : new OperandProperty(path);
                    return ParseAggregateArguments(collection, joinTypeName, aggregate, condition);
                }
                pos = saved;
            }
            if (joinTypeName != null)
                return new JoinOperand(joinTypeName, condition, Aggregate.Exists, null);
            if (hasCondition)
                return new AggregateOperand(new OperandProperty(path), null, Aggregate.Exists, condition);
            return new OperandProperty(path);
        }

        static bool TryGetAggregate(string name, out Aggregate aggregate)
        {
            foreach (Aggregate candidate in Enum.GetValues(typeof(Aggregate)))
            {
                if (string.Equals(candidate.ToString(), name, StringComparison.OrdinalIgnoreCase))
                {
                    aggregate = candidate;
                    return true;
                }
            }
            aggregate = Aggregate.Exists;
            return false;
        }

        /// <summary>Reads "expression)" or ")" after Aggregate( and builds the aggregate or join.</summary>
        CriteriaOperator ParseAggregateArguments(OperandProperty collection, string joinTypeName, Aggregate aggregate, CriteriaOperator condition)
        {
            CriteriaOperator expression = null;
            if (!TrySymbol(")"))
            {
                expression = ParseExpression();
                Expect(")");
            }
            if (joinTypeName != null)
                return new JoinOperand(joinTypeName, condition, aggregate, expression);
            return new AggregateOperand(collection, expression, aggregate, condition);
        }

        CriteriaOperator ParseFunction(string name)
        {
            Expect("(");
            var arguments = new List<CriteriaOperator>();
            if (!TrySymbol(")"))
            {
                do
                    arguments.Add(ParseExpression());
                while (TrySymbol(","));
                Expect(")");
            }
            if (CriteriaOperator.GetCustomFunction(name) is ICustomFunctionOperator custom)
                return new FunctionOperator(custom.Name, arguments);
            if (TryGetAggregate(name, out var aggregate)
                && !((aggregate == Aggregate.Min || aggregate == Aggregate.Max) && arguments.Count > 1))
            {
                if (arguments.Count > 1)
                    throw Error("The aggregate " + name + " takes at most one argument");
                return new AggregateOperand(null, arguments.Count == 1 ? arguments[0] : null, aggregate, null);
            }
            if (TryGetFunctionType(name, out var type))
                return new FunctionOperator(type, arguments);
            // An unknown name is a custom function; evaluating it needs the function registered by then.
            return new FunctionOperator(name, arguments);
        }

        static bool TryGetFunctionType(string name, out FunctionOperatorType type)
        {
            if (Enum.TryParse(name, true, out type) && type != FunctionOperatorType.None && !FunctionOperator.IsCustomFunction(type)
                && Enum.IsDefined(typeof(FunctionOperatorType), type) && !char.IsDigit(name[0]))
                return true;
            type = FunctionOperatorType.None;
            return false;
        }

        #endregion
    }
}
