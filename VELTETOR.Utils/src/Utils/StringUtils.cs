using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using VELTETOR.Utils.Text;

namespace VELTETOR.Utils;

public static partial class StringUtils
{
    // ReSharper disable InconsistentNaming
    public const string DOUBLE_SPACE = "  ";
    public const string DOUBLE_DASH = "--";
    public const string DOUBLE_UNDERSCORE = "__";
    public const string DOUBLE_DOT = "..";
    public const string SPACE = " ";
    public const string UNDERSCORE = "_";
    public const string DASH = "-";
    public const string DOT = ".";
    public const string COMMA = ",";
    public const string COLON = ":";
    public const string SEMICOLON = ";";
    public const string QUESTION_MARK = "?";
    public const string EXCLAMATION_MARK = "!";
    public const string LOREUM_IPSUM_50 = "Lorem ipsum dolor sit amet, consectetur cras amet.";
    public const string LOREUM_IPSUM_255 = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Morbi eleifend tristique arcu, id egestas lacus venenatis et. Ut egestas tristique turpis a vehicula. Aliquam gravida et turpis et tincidunt. Aenean mi purus, hendrerit eu elementum vel turpis duis.";
    public const string LOREUM_IPSUM_1000 = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Curabitur non feugiat libero, et blandit neque. Phasellus in risus ut arcu venenatis mattis in sed metus. Aenean ultricies, orci ut convallis hendrerit, orci urna consequat magna, quis faucibus felis lorem eget turpis. Praesent massa risus, hendrerit non efficitur vitae, feugiat ut lorem. Nam convallis lacus eget nibh placerat, vel finibus sapien ornare. Aliquam erat volutpat. Etiam vitae eros justo. Aliquam condimentum imperdiet mi eu tristique. Nullam quis mollis risus. Praesent sit amet ornare arcu, ac consectetur ligula. Nunc vitae elementum libero, sit amet lacinia sapien. Donec maximus, purus ac rutrum sagittis, elit felis congue lacus, sed porta magna enim ac erat. Donec et viverra dui, quis hendrerit turpis. Proin urna augue, accumsan eget augue posuere, tincidunt vulputate leo. Aliquam porttitor tortor erat, et commodo leo tincidunt vitae. Nam dignissim eros elit, venenatis consectetur tortor lacinia at. Vivamus ac amet.";
    public const string LOREUM_IPSUM_2000 = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Ut iaculis neque at tellus eleifend, at gravida purus viverra. In nec ullamcorper eros. Nunc erat eros, vestibulum vel ultricies nec, vulputate in sem. Duis a ornare magna. In tristique sollicitudin libero, non aliquet nulla eleifend vitae. Donec convallis volutpat blandit. Proin a lorem vel nibh sagittis imperdiet sit amet a lorem. Praesent tempus velit vel justo euismod facilisis. Donec ac dui fermentum, consequat quam blandit, viverra mauris. Curabitur euismod pellentesque sapien id interdum. Aliquam viverra nunc est, vel cursus metus efficitur auctor. Lorem ipsum dolor sit amet, consectetur adipiscing elit.\n\nDonec placerat dui ligula, semper porttitor enim tempus sit amet. Vivamus magna justo, ornare et ornare ac, pulvinar quis ante. Curabitur scelerisque eros non quam gravida pharetra. Aliquam sit amet augue leo. Sed tempor convallis quam et vestibulum. Curabitur a diam blandit, rutrum ex in, ultrices velit. Morbi faucibus nibh eget dui placerat imperdiet. Morbi ante metus, feugiat in ex in, dictum vestibulum ligula.\n\nCurabitur condimentum nisl nec enim efficitur imperdiet. Vivamus lorem quam, sodales a pellentesque eget, efficitur a sem. In hac habitasse platea dictumst. Morbi ornare sodales quam, quis gravida augue imperdiet a. Sed vehicula viverra cursus. Nunc sollicitudin risus id massa vulputate, ac lacinia ipsum congue. Quisque tristique, nisi quis finibus euismod, mi velit pharetra purus, quis feugiat elit risus in odio. Quisque dictum sagittis turpis ac dapibus. Mauris aliquet at ligula sit amet rutrum. In gravida nulla sit amet neque scelerisque aliquet. Nulla dapibus augue vel lorem commodo, sed lacinia erat pulvinar. Lorem ipsum dolor sit amet, consectetur adipiscing elit. Pellentesque eget commodo turpis. Aenean non leo ipsum. Suspendisse vel ipsum at massa aliquam mattis et eu quam. Suspend eleifend dolor vitae imperdiet condimentum. Cras finibus diam leo, vel sagittis mauris luctus at metus.";
    public const string URL_VALIDATION_ABOUT_BLANK = "about:blank";
    public const string DOMAIN_NAME_REGULAR_EXPRESSION = "^[a-zA-Z][a-zA-Z0-9\u200C\\-\\.]{1,61}";
    public const string INVALID_USERNAME_CHARACTERS = "\"/\\[]:;|=,+*?<>";
    // ReSharper restore InconsistentNaming

    private static readonly Random random = new();
    private const string FILENAME_FORMAT_CONVERSION_PATTERN = "[^-0-9a-zA-Z .]+";

    public enum NonAlphaNumericReplacementMethod
    {
        AlphaNumericOnly = 1,
        ExcludeUnderscore = 2,
        ExcludeUnderscoreAndDash = 3
    }

    /// <summary>
    /// Draws from 62 ASCII letters and digits. A length of 0 gives "", and a negative length
    /// throws.
    /// </summary>
    public static string RandomString(int length) =>
        new(Enumerable.Repeat(
            "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length)
            .Select(s => s[random.Next(s.Length)])
            .ToArray());

    public static string Coalesce(params string[] stringItems)
    {
        // Returns null when every item is null or whitespace.
        return stringItems.FirstOrDefault(s => !string.IsNullOrWhiteSpace(s));
    }

    public static string InsertPrefixBeforeEachLine(this string text, string prefix, bool insertPrefixToEmptyLines = true)
    {
        if (text == null)
        {
            throw new ArgumentNullException(nameof(text), ">The 'text' argument of 'CodeGenerator.InsertPrefixToEachLine' method cannot be NULL.");
        }

        string[] lines = text.ToLines();
        for (int i = 0; i < lines.Length; i++)
        {
            if (insertPrefixToEmptyLines || !string.IsNullOrWhiteSpace(lines[i]))
            {
                string lineContent = lines[i] ?? string.Empty;
                lines[i] = prefix + lineContent;
            }
        }

        // Lines are rejoined with Environment.NewLine, so the original line endings are not kept.
        return string.Join(Environment.NewLine, lines);
    }


    public static string GetResolvedUrl(this string url, bool throwException)
    {
        string resolvedUrl = url;

        try
        {
            if (!string.IsNullOrEmpty(resolvedUrl))
            {
                // Only one quote is removed at each end.
                resolvedUrl = resolvedUrl.TrimStartAndEnd("\"");

                // Three cases: a bare address gets "mailto:" added, an address already in mailto
                // form is returned as is, and anything else falls through to the web-link
                // handling.
                if (resolvedUrl.Contains('@'))
                {
                    if (IsValidEmail(resolvedUrl))
                    {
                        return string.Format("mailto:{0}", resolvedUrl);
                    }
                    // Lower-casing comes first because the string TrimStart overload in this class
                    // is case-sensitive, so "MAILTO:" would otherwise stay.
                    if (IsValidEmail(resolvedUrl.ToLowerInvariant().TrimStart("mailto:")))
                    {
                        return resolvedUrl;
                    }
                }

                if (!resolvedUrl.Contains("://"))
                {
                    resolvedUrl = string.Format("http://{0}", resolvedUrl);
                }

                if (IsValidUrl(resolvedUrl))
                {
                    return resolvedUrl;
                }
            }
        }
        catch (Exception)
        {
            if (throwException)
            {
                throw;
            }
            resolvedUrl = url;
        }

        // If validation fails, the quote-trimmed and possibly http-prefixed text is returned.
        // After a swallowed exception, the original url is returned.
        return resolvedUrl;
    }

    public static string GetUserNameFromActiveDirectoryString(this string activeDirectoryString)
    {
        string userName = activeDirectoryString;

        if (!string.IsNullOrWhiteSpace(userName))
        {
            if (userName.Contains('\\'))
            {
                userName = activeDirectoryString.Split('\\')[1];
            }
            else if (userName.Contains('@'))
            {                
                // For example "user@domain" gives "user". The backslash form takes precedence when
                // both chars are present.
                userName = activeDirectoryString.Split('@')[0];
            }
        }

        return userName;
    }

    public static string[] GetWords(this string input)
    {        
        // The pattern can produce empty matches between word boundaries, so those are filtered
        // out. Each word is cut at its first apostrophe, for example "don't" gives "don".
        return GetWordsRegex().Matches(input)
            .Cast<Match>()
            .Where(m => !string.IsNullOrEmpty(m.Value))
            .Select(m => TrimSuffix(m.Value)).ToArray();        
    }

    private static string TrimSuffix(string word)
    {
        int apostropheLocation = word.IndexOf('\'');
        if (apostropheLocation != -1)
        {
            word = word[..apostropheLocation];
        }

        return word;
    }    

    public static string TrimToNull(this string value)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            return value.Trim();
        }

        return null;
    }

    public static string TrimToEmptyString(this string value)
    {
        return value?.Trim() ?? string.Empty;
    }

    public static IEnumerable<string> SplitToWords(this string inputString, string separator = ",")
    {
        if (inputString == null)
        {
            throw new ArgumentNullException(nameof(inputString), "The 'inputString' argument of 'StringUtils.SplitToWords' method cannot be NULL.");
        }

        if (string.IsNullOrWhiteSpace(inputString))
        {
            return Array.Empty<string>();
        }

        // Every char of separator is a separator on its own, so ",;" splits on both. Empty pieces
        // are removed before trimming, so pieces made only of spaces come back as "".
        return inputString.Split(separator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Select(i => i.Trim());
    }

    public static string SplitByUpperCaseLetters(this string inputString)
    {
        if (string.IsNullOrEmpty(inputString))
        {
            return inputString;
        }

        ReadOnlySpan<char> inputSpan = inputString.AsSpan();
        StringBuilder resultBuilder = new StringBuilder(inputSpan.Length + 8);

        bool isFirst = true;
        foreach (char inputChar in inputSpan)
        {
            if (!isFirst)
            {
                // Each upper-case char after the first gets a space before it, for example
                // "HelloWorld" gives "Hello World" and "ABC" gives "A B C".
                if (char.IsUpper(inputChar))
                {
                    resultBuilder.Append(' ');
                }
            }

            resultBuilder.Append(inputChar);

            isFirst = false;
        }

        return resultBuilder.ToString();
    }

    public static TimeSpan CalculateReadingTime(this string inputString)
    {
        return CalculateReadingTime(inputString, 200);
    }

    public static TimeSpan CalculateReadingTime(this string inputString, int readingRateInWordsPerMinute)
    {
        // A rate of 0 would divide by zero, and a negative rate would give a negative time span.
        if (readingRateInWordsPerMinute < 1)
        {
            throw new ArgumentException("Reading rate per minute has to be 1 or higher. Recommended value is 200. Common reading rate is 200 to 250 word per minute.");
        }

        // The rate is converted to words per millisecond and divided into the word count. For
        // example 400 words at 200 wpm: 200/60000 ≈ 0.00333 words per ms, and 400 / 0.00333 =
        // 120000 ms, which is 2 minutes.
        return TimeSpan.FromMilliseconds(Math.Round(inputString.WordCount() / (readingRateInWordsPerMinute / 60000.0)));
    }

    public static string ComposeAcronym(this string inputString)
    {
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < inputString.Length; i++)
        {
            char c = inputString[i];
            if (c != SPACE[0])
            {
                // Only a plain space starts a new word. Case is kept, for example "Hello big
                // world" gives "Hbw". A null input throws.
                if (i == 0 || inputString[i - 1] == SPACE[0])
                {
                    sb.Append(c);
                }
            }
        }

        return sb.ToString();
    }

    private static readonly char[]
    wordCountSeparator = [' ', '.', '?'];

    public static int WordCount(this string str)
    {
        // Only spaces, dots and question marks separate words; tabs, line breaks and commas do
        // not. For example "Hi. You?" counts 2.
        return str.Split(wordCountSeparator, StringSplitOptions.RemoveEmptyEntries).Length;
    }

    public static string StripNonNumeric(this string str)
    {
        // \D removes signs and decimal separators too, so "-1.5" gives "15".
        return StringNonNumericRegex().Replace(str, "");
    }

    public static string ToFirstCharUpperCased(this string str, bool lowercaseTheRest)
    {
        ElrivioArgumentException.ThrowIfNull(str);
        if (str.Length == 1)
        {
            if (char.IsLower(str[0]))
            {
                return new string(char.ToUpper(str[0]), 1);
            }
        }
        else if (str.Length > 0)
        {
            // Without lowercaseTheRest, only the first char changes and the tail is kept as it is.
            if (lowercaseTheRest == false)
            {
                if (char.IsLower(str[0]))
                {
                    return string.Concat(new string(char.ToUpper(str[0]), 1), str.Substring(1));
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(str))
                {
                    // Whitespace-only input skips this branch and is returned as is. The first
                    // char uses current-culture upper-casing, while the rest is lower-cased
                    // invariantly.
                    return new string(char.ToUpper(str[0]), 1) + str.Substring(1).ToLowerInvariant();
                }
            }
        }

        return str;
    }

    public static string ToFirstCharUpperCased(this string str)
    {
        return ToFirstCharUpperCased(str, false);
    }

    public static string ToFirstCharLowerCased(this string str)
    {
        ElrivioArgumentException.ThrowIfNull(str);
        if (str.Length == 1)
        {
            if (char.IsUpper(str[0]))
            {
                return new string(char.ToLower(str[0]), 1);
            }
        }
        else if (str.Length > 0)
        {
            if (char.IsUpper(str[0]))
            {
                return string.Concat(new string(char.ToLower(str[0]), 1), str.Substring(1));
            }
        }

        return str;
    }

    public static bool IsValidIp(this string str)
    {
        return IsValidIp(str, ProtocolFamily.Unknown);
    }

    public static bool IsValidIpV4(this string str)
    {
        return IsValidIp(str, ProtocolFamily.InterNetwork);
    }

    public static bool IsValidIpV6(this string str)
    {
        return IsValidIp(str, ProtocolFamily.InterNetworkV6);
    }

    public static bool IsValidNumber(this object expression)
    {
        if (expression == null || expression is DateTime)
        {
            return false;
        }

        // Boxed numeric types other than these, such as byte, are checked through the parse of
        // ToString below.
        if (expression is short or int or long or decimal or float or double)
        {
            return true;
        }

        try
        {
            if (expression is string expSt)
            {
                // Strings are first converted to the current culture's decimal separator and then
                // parsed with the current culture.
                return double.TryParse(expSt.CorrectNumberDecimalSeparator(), out _);
            }

            // Parse failures of any object's text are caught and reported as false.
            double.Parse(expression.ToString());

            return true;
        }
        catch (Exception)
        {
            // ignored
        }

        return false;
    }

    public static bool IsValidIp(this string str, ProtocolFamily protocolFamily)
    {
        bool result = false;
        if (IPAddress.TryParse(str, out IPAddress ipAddress) && ipAddress != null)
        {
            if (protocolFamily == ProtocolFamily.InterNetwork || protocolFamily == ProtocolFamily.InterNetworkV6)
            {
                // Works by name, because AddressFamily and ProtocolFamily both name these members
                // InterNetwork and InterNetworkV6.
                result = ipAddress.AddressFamily.ToString() == protocolFamily.ToString();
            }
            else
            {
                // Any other family, including Unknown, accepts every address that parses.
                result = true;
            }
        }

        return result;
    }

    public static bool IsValidEmail(this string email)
    {
        return !string.IsNullOrWhiteSpace(email) && EmailAddressValidator.IsValid(email, false);
    }

    public static bool IsValidHttpUrl(this string url)
    {
        bool result = false;
        try
        {
            result = !string.IsNullOrWhiteSpace(url) && url.Equals(URL_VALIDATION_ABOUT_BLANK, StringComparison.InvariantCultureIgnoreCase);
            if (!result)
            {
                // Scheme throws InvalidOperationException for a relative Uri. That exception is
                // caught below and yields false, so only absolute http/https links and about:blank
                // pass.
                result = Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out var uriResult)
                && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
            }
        }
        catch (InvalidOperationException)
        {
            result = false;
        }

        return result;
    }

    public static bool IsValidUrl(this string url)
    {
        if (!string.IsNullOrWhiteSpace(url))
        {
            if (url.Equals(URL_VALIDATION_ABOUT_BLANK, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out var urlUriResult))
            {
#if NETFRAMEWORK
                var webServerSocketUri = "ws";
                var secureWebServerSocketUri = "wss";
#else
                var webServerSocketUri = Uri.UriSchemeWs;
                var secureWebServerSocketUri = Uri.UriSchemeWss;
#endif

                // Relative URIs parse successfully but are rejected here.
                if (urlUriResult.IsAbsoluteUri)
                {
                    return urlUriResult.Scheme == Uri.UriSchemeHttp
                    || urlUriResult.Scheme == Uri.UriSchemeHttps
                    || urlUriResult.Scheme == Uri.UriSchemeFtp
                    || urlUriResult.Scheme == Uri.UriSchemeMailto
                    || urlUriResult.Scheme == Uri.UriSchemeFile
                    || urlUriResult.Scheme == webServerSocketUri
                    || urlUriResult.Scheme == secureWebServerSocketUri;
                }
            }
        }

        return false;
    }

    public static bool IsValidDomainName(this string domainName)
    {
        return Uri.CheckHostName(domainName) != UriHostNameType.Unknown;
    }

    public static bool IsValidUri(this string uri)
    {
        return Uri.IsWellFormedUriString(uri, UriKind.RelativeOrAbsolute);
    }

    public static bool IsValidUri(this string uri, UriKind kind)
    {
        return Uri.IsWellFormedUriString(uri, kind);
    }

    public static bool IsValidFilePath(this string path)
    {
        if (string.IsNullOrWhiteSpace(path))
            return false;
        var isValid = false;

        // Accepts a drive letter or a \\server\share root, then folders made of word chars only,
        // and a name of at least two chars. "C:\dir\file.txt" matches, while a name containing a
        // space does not.
        var pathRegex = new Regex(@"^(?:[a-zA-Z]\:|\\\\[\w\.]+\\[\w.$]+)\\(?:[\w]+\\)*\w([\w.])+$");
        if (pathRegex.IsMatch(path))
            isValid = true;

        return isValid;
    }

    public static bool IsValidDirectoryPath(this string path)
    {
        if (string.IsNullOrWhiteSpace(path))
            return false;

        var isValid = false;

        // The pattern is unanchored, so a match anywhere inside the text passes. Only upper-case
        // drive letters match.
        var pathRegex = new Regex(@"([A-Z]:\\[^/:\*;\/\:\?<>\|]+)|(\\{2}[^/:\*;\/\:\?<>\|]+)");
        if (pathRegex.IsMatch(path))
            isValid = true;

        return isValid;
    }

    public static string[] ToLines(this string str)
    {
        if (str == null)
        {
            // Null yields no lines rather than one empty line.
            return [];
        }

        // A lone "\r" is not treated as a line break.
        return str.Split(["\n", Environment.NewLine], StringSplitOptions.None);
    }

    public static string JoinLines(this string str)
    {
        if (str == null)
        {
            throw new ArgumentNullException(nameof(str), "The 'str' argument of 'StringUtils.JoinLines' method cannot be NULL.");
        }

        if (string.IsNullOrWhiteSpace(str))
        {
            return string.Empty;
        }

        // Blank lines are dropped, and each remaining line is trimmed before joining with single
        // spaces.
        return string.Join(" ", str.ToLines().Where(i => !string.IsNullOrWhiteSpace(i)).Select(i => i.Trim()));
    }

    public static string StripTags(this string inputString)
    {
        if (inputString == null)
        {
            throw new ArgumentNullException(nameof(inputString), "StripTags method argument cannot be NULL.");
        }

        // The lazy match removes each tag separately, for example "<b>x</b>" gives "x". A tag
        // spanning a line break is not matched, because '.' excludes '\n'.
        return StripTagsRegex().Replace(inputString, string.Empty);
    }

    public static string StripDiacritics(this string stringData)
    {
        // Decomposition splits accented letters into a base letter plus marks, and the marks are
        // dropped below. For example "é" gives "e".
        stringData = stringData.Normalize(NormalizationForm.FormD);
        StringBuilder resultBuilder = new StringBuilder();

        for (int i = 0; i < stringData.Length; i++)
        {
            if (CharUnicodeInfo.GetUnicodeCategory(stringData[i]) != UnicodeCategory.NonSpacingMark)
            {
                resultBuilder.Append(stringData[i]);
            }
        }

        return resultBuilder.ToString();
    }

    public static bool IsValidAlphaNumericString(this string str)
    {
        if (string.IsNullOrWhiteSpace(str))
        {
            return false;
        }

        return IsAplhaNumericRegex().IsMatch(str);
    }

    public static bool IsValidUserName(this string userName, bool includeLengthCheck = false, bool emptyUserNameIsValid = true)
    {
        if (string.IsNullOrWhiteSpace(userName))
        {
            return emptyUserNameIsValid;
        }

        // The limit of 20 applies only when includeLengthCheck is set.
        if (includeLengthCheck && userName.Length > 20)
        {
            return false;
        }

        return INVALID_USERNAME_CHARACTERS.All(x => !userName.Contains(x));
    }

    public static string StripDoubleChars(this string text, char character)
    {
        string characterDouble = string.Concat(character, character);

        // Collapses runs of any length, for example "a...b" with '.' gives "a.b".
        for (; text.Contains(characterDouble); text = text.Replace(characterDouble, character.ToString()))
            ;

        return text;
    }

    public static string StripDoubleChars(this string text, char[] characters)
    {
        foreach (char c in characters)
        {
            text = StripDoubleChars(text, c);
        }

        return text;
    }

    public static string ReplaceNonAlphaNumericLetters(this string text, string replacement, NonAlphaNumericReplacementMethod method)
    {
        string characterRegex = string.Empty;
        switch (method)
        {
            case NonAlphaNumericReplacementMethod.AlphaNumericOnly:
                characterRegex = "[^A-Za-z0-9]";
                break;
            case NonAlphaNumericReplacementMethod.ExcludeUnderscore:
                characterRegex = "[^A-Za-z0-9_]";
                break;
            case NonAlphaNumericReplacementMethod.ExcludeUnderscoreAndDash:
                characterRegex = "[^A-Za-z0-9_-]";
                break;
        }

        // The classes are ASCII only, so accented letters are replaced as well. An enum value
        // outside the three cases leaves the pattern empty.
        return Regex.Replace(text, characterRegex, replacement, RegexOptions.IgnoreCase);
    }

    public static string ReplaceNonAlphaNumericLetters(this string text, string replacement)
    {
        return ReplaceNonAlphaNumericLetters(text, replacement, NonAlphaNumericReplacementMethod.AlphaNumericOnly);
    }

    public static string TrimItems(this string str, char separator)
    {
        // Every listed char becomes the separator, and each token is trimmed. Empty tokens are
        // kept, for example "a , b,,c" with ';' gives "a;b;;c".
        var tokens = str.Replace(',', separator)
            .Replace(':', separator)
            .Replace('/', separator)
            .Replace('\\', separator)
            .Replace('*', separator)
            .Replace('#', separator)
            .Replace('<', separator)
            .Replace('>', separator)
            .Replace('|', separator)
            .Split(separator);

        for (var i = 0; i < tokens.Length; i++)
            tokens[i] = tokens[i].Trim();

        return string.Join(separator.ToString(), tokens);
    }


    #region CorrectNumberDecimalSeparator

    /// <summary>
    /// Correct the decimal separator for the actual running culture.
    /// </summary>
    /// <param name="str">The input string containing the decimal number  to fix its separator.</param>
    public static string CorrectNumberDecimalSeparator(this string str)
    {
        // Convert.ToChar on a string throws FormatException unless the culture's separator is
        // exactly one char.
        char numberDecimalSeparator = Convert.ToChar(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
        return CorrectNumberDecimalSeparator(str, numberDecimalSeparator);
    }

    /// <summary>
    /// Corrects the decimal separator for the given number decimal separator char
    /// </summary>
    /// <param name="str">The input string containing the decimal number  to fix its separator.</param>
    /// <param name="numberDecimalSeparator">The character to be used as number decimal separator.</param>
    public static string CorrectNumberDecimalSeparator(this string str, char numberDecimalSeparator)
    {
        if (!string.IsNullOrWhiteSpace(str))
        {
            // Whichever of '.' and ',' is not the target is replaced, and every occurrence is
            // replaced. So "1.5" with ',' gives "1,5", and "1,234.5" with '.' gives "1.234.5". For
            // any other target char, '.' is the one replaced.
            char pointToReplaceIfNecessary = numberDecimalSeparator == '.' ? ',' : '.';

            if (str.Contains(pointToReplaceIfNecessary))
            {
                return str.Replace(pointToReplaceIfNecessary, numberDecimalSeparator);
            }
        }

        return str;
    }

    #endregion

    [return: NotNullIfNotNull(nameof(text))]
    public static string TrimStart(this string text, string prefix)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return text;
        }

        // Removes one occurrence only. The comparison uses the current culture, and
        // whitespace-only text is returned untouched.
        if (text.StartsWith(prefix))
        {
            text = text[prefix.Length..];
        }

        return text;
    }

    public static string Truncate(this string text, int maxResultlength)
    {
        return Truncate(text, maxResultlength, " ...");
    }

    public static string Truncate(this string text, int maxResultlength, string suffixIndicatingTruncation)
    {
        return Truncate(text, maxResultlength, suffixIndicatingTruncation, false);
    }

    public static string Truncate(this string text, int maxResultlength, string suffixIndicatingTruncation, bool truncateLeftSide)
    {
        // Texts that already fit, and null or empty texts, are returned unchanged without the
        // suffix.
        if (string.IsNullOrEmpty(text) || text.Length <= maxResultlength)
        {
            return text;
        }
        else
        {
            if (truncateLeftSide)
            {
                int maxIterations = text.Length + suffixIndicatingTruncation.Length;
                // maxIterations is always at least text.Length, which here exceeds
                // maxResultlength, so the kept length is maxResultlength minus the suffix length,
                // taken from the end of the text.
                // For example "abcdefghij", 6, " ..." gives " ...ij". If the suffix is longer than
                // maxResultlength, the range is negative and slicing throws
                // ArgumentOutOfRangeException.
                int lengthOfOriginalTextPartToBeTruncatedFrom = (maxIterations >= maxResultlength ? maxResultlength : maxIterations) - suffixIndicatingTruncation.Length;
                return suffixIndicatingTruncation + text[^lengthOfOriginalTextPartToBeTruncatedFrom..];
            }
            else
            {
                // For example "abcdefghij", 6, " ..." gives "ab ...". This needs maxResultlength ≥
                // the suffix length, otherwise slicing throws.
                return text[..(maxResultlength - suffixIndicatingTruncation.Length)] + suffixIndicatingTruncation;
            }
        }
    }

    public static string TrimEnd(this string text, string suffix)
    {
        string result = text;
        // A null text throws here.
        if (text.EndsWith(suffix))
        {
            result = text[..^suffix.Length];
        }

        return result;
    }

    public static string TrimStartAndEnd(this string text, string prefixOrSuffix)
    {
        return text.TrimStart(prefixOrSuffix).TrimEnd(prefixOrSuffix);
    }

    public static string ToSafeFileName(this string text)
    {
        if (text == null)
        {
            const string errorMessage = "The text that is to be converted to a secure string of file naming is not specified (NULL).";
            throw new ArgumentNullException(nameof(text), errorMessage);
        }

        string result = text.Trim();

        if (string.IsNullOrEmpty(result))
        {
            // Whitespace-only input is returned unchanged, not as an empty name.
            return text;
        }

        result = result.StripDiacritics();
        // Leading dots are removed so that a name like ".txt" is not read as an extension with no
        // name.
        result = result.TrimStart('.');

        // Runs of chars outside ASCII letters, digits, dash, space and dot become one space. For
        // example "Resume (final).pdf" gives "Resume  final .pdf", which ends as
        // "Resume_final.pdf".
        result = Regex.Replace(result, FILENAME_FORMAT_CONVERSION_PATTERN, " ", RegexOptions.IgnoreCase);

        string file = Path.GetFileNameWithoutExtension(result);
        string extension = Path.GetExtension(result);

        // Inner dots become spaces, so only the last dot of the result separates the extension.
        file = file.Replace(DOT, SPACE);
        extension = extension.TrimStart(DOT);

        file = file.RemoveDoubleChars();

        if (string.IsNullOrWhiteSpace(file))
        {
            throw new ArgumentException("You cannot create a valid file name from the input text '" + text + "'. The result after the input text is an empty string.", nameof(text));
        }

        extension = extension.RemoveDoubleChars();

        if (!string.IsNullOrWhiteSpace(extension) && extension.Trim().Length > 0)
        {
            result = file + DOT + extension;
        }
        else
        {
            result = file;
        }

        return result;
    }

    #if !NETFRAMEWORK
    [GeneratedRegex(@"\b[\w']*\b")]
    #endif
    private static partial Regex GetWordsRegex();

    #if !NETFRAMEWORK
    [GeneratedRegex(@"\D")]
    #endif
    private static partial Regex StringNonNumericRegex();

    #if !NETFRAMEWORK
    [GeneratedRegex("<.*?>")]
    #endif
    private static partial Regex StripTagsRegex();

    #if !NETFRAMEWORK
    [GeneratedRegex("^[a-zA-Z0-9_]+$")]
    #endif
    private static partial Regex IsAplhaNumericRegex();

    public static string ToSafeReportName(this string text)
    {
        if (text == null)
        {
            const string errorMessage = "The text that is to be converted to a secure string of report naming is not specified (NULL).";
            throw new ArgumentNullException(nameof(text), errorMessage);
        }

        string result = text.Trim();

        if (string.IsNullOrEmpty(result))
        {
            return text;
        }

        // Brackets, operators and punctuation become spaces, and whitespace runs are then
        // collapsed. So "Sales (Q1).v2" gives "Sales Q1 v2".
        char[] replaceChars = [ '[', ']', '(', ')', '<', '>', '{', '}', '+', '-', '*', '/', '\\', ';', '.', ',' ];

        foreach (char c in replaceChars)
        {
            result = result.Replace(c, ' ');
        }

        if (!string.IsNullOrWhiteSpace(result))
        {
            result = SafeReportNameRegex().Replace(result, " ");
            result = result.Trim();
        }

        return result;
    }

    private static string RemoveDoubleChars(this string text)
    {
        // The order matters. Space runs are collapsed first so the " - " forms can match, then
        // dashes next to spaces are joined, then dash runs are collapsed, and finally outer dashes
        // are dropped. For example "a  -  b" becomes "a - b" and then "a-b".
        text = text
            .ReplaceRecursively(DOUBLE_SPACE, SPACE)
            .ReplaceRecursively(SPACE + DASH + SPACE, DASH)
            .ReplaceRecursively(SPACE + DASH, DASH)
            .ReplaceRecursively(DASH + SPACE, DASH)
            .ReplaceRecursively(DOUBLE_DASH, DASH)
            .TrimStart(DASH)
            .TrimEnd(DASH);

        // Spaces are turned into underscores only after the dash clean-up, so "a - b" ends as
        // "a-b" rather than "a_-_b".
        text = text.Trim().Replace(SPACE, UNDERSCORE);

        return text;
    }

    const int DEFAULT_MAX_REPLACEMENT_RECURSION = 1_000_000;
    
    public static string ReplaceRecursively(this string text, string pattern, string replacement)
    {
        return ReplaceRecursively(text, pattern, replacement, DEFAULT_MAX_REPLACEMENT_RECURSION);
    }

    public static string ReplaceRecursively(this string text, string pattern, string replacement, int maxRecursion)
    {
        // Repeats the replacement until the pattern no longer occurs, so runs of any length
        // collapse. For example "a    b" with "  " → " " becomes "a  b" and then "a b".
        // maxRecursion caps the passes, which matters when the replacement itself contains the
        // pattern.
        for (int i = 0; i < maxRecursion && text.Contains(pattern); text = text.Replace(pattern, replacement), i++);

        return text;
    }

    public static string ToUnixLineEndings(this string targetString)
    {
        return targetString.ConvertLineEndings("\n");
    }

    public static string ToWindowsLineEndings(this string targetString)
    {
        return targetString.ConvertLineEndings("\r\n");
    }

    public static string ConvertLineEndings(this string targetString, string targetLineEnding)
    {
        if (!string.IsNullOrEmpty(targetString))
        {
            // "\r\n" is reduced first, so it does not become two breaks when lone "\r" is
            // converted.
            targetString = targetString
                .Replace("\r\n", "\n")
                .Replace("\r", "\n")
                .Replace("\n", targetLineEnding);
        }

        return targetString;
    }

    public static IEnumerable<string> SplitGuidToParts(this Guid id, params int[] parts)
    {
        return id.ToString().SplitStringToParts(parts);
    }

    public static IEnumerable<string> SplitStringToParts(this string stringToBePartitioned, params int[] parts)
    {
        List<string> splitParts = [];

        if (stringToBePartitioned != null)
        {
            // Splitting happens only when the listed lengths sum to less than the string length.
            // Otherwise, and for null, the result is an empty list. For example a 36-char Guid
            // with parts 8,4 gives three items: 8 chars, 4 chars and the remaining 24.
            if (parts.AsEnumerable().Sum() < stringToBePartitioned.Length)
            {
                int position = 0;

                foreach (int length in parts)
                {
                    splitParts.Add(stringToBePartitioned.Substring(position, length));
                    position += length;
                }

                //Add the last segment
                splitParts.Add(stringToBePartitioned.Substring(position, stringToBePartitioned.Length - position));
            }
        }

        return splitParts;
    }

    [return: NotNullIfNotNull(nameof(objectArr))]
    public static string[] ConvertObjectArrayToStringArray(object[] objectArr)
    {
        if (objectArr == null)
        {
            return null;
        }

        string[] strArray = new string[objectArr.Length];

        for (int i = 0; i < objectArr.Length; i++)
        {
            // A null element throws here.
            strArray[i] = objectArr[i].ToString();
        }

        return strArray;
    }

    public static object ConvertStringToIdentifier(this string stringIdentifier)
    {
        if (string.IsNullOrWhiteSpace(stringIdentifier))
        {
            throw new ArgumentException("Null or empty identifier");
        }

        // Int is tried first, so "42" is returned as an int, never as a Guid.
        if (int.TryParse(stringIdentifier, out int intIdentifier))
        {
            return intIdentifier;
        }

        if (Guid.TryParse(stringIdentifier, out Guid guidIdentifier))
        {
            return guidIdentifier;
        }

        throw new ArgumentException("Not a valid identifier");
    }

    public static string EncodeToBase64(this string toEncode)
    {
        // Uses UTF-16 little-endian bytes, so "A" encodes to "QQA=". This differs from the Base64
        // of the same text in UTF-8, and decoding must use the same encoding.
        return Convert.ToBase64String(Encoding.Unicode.GetBytes(toEncode));
    }

    public static string DecodeFromBase64(this string encodedData)
    {
        // Invalid Base64 throws FormatException.
        var encodedDataAsBytes = Convert.FromBase64String(encodedData);

        return Encoding.Unicode.GetString(encodedDataAsBytes);
    }

    [Obsolete("Use EncodeToBase64 method!", false)]
    public static string EncodeTo64(string toEncode)
    {
        return toEncode.EncodeToBase64();
    }

    [Obsolete("Use DecodeFromBase64 method!", false)]
    public static string DecodeFrom64(string encodedData)
    {
        return encodedData.DecodeFromBase64();
    }

    public static string CleanFileName(this string fileName)
    {
        // The set of invalid chars depends on the operating system.
        foreach (char c in Path.GetInvalidFileNameChars())
        {
            fileName = fileName.Replace(c.ToString(), "");
        }

        return fileName;
    }

    public static string EncodeXmlEscapeChars(string inputString)
    {
        if (string.IsNullOrWhiteSpace(inputString))
        {
            return inputString;
        }

        // The '&' is escaped first so that the entities added after it are not escaped again.
        return inputString.Replace("&", "&amp;")
            .Replace("<", "&lt;")
            .Replace(">", "&gt;")
            .Replace("\"", "&quot;")
            .Replace("'", "&apos;");
    }

    public static string DecodeXmlEscapeChars(string inputString)
    {
        if (string.IsNullOrWhiteSpace(inputString))
        {
            return inputString;
        }

        return inputString.Replace("&lt;", "<")
            .Replace("&gt;", ">")
            .Replace("&quot;", "\"")
            .Replace("&apos;", "'")
            .Replace("&amp;", "&");
    }

    [return: NotNullIfNotNull(nameof(inputString))]
    public static string ClearExtraWhiteSpace(this string inputString)
    {
        if (string.IsNullOrWhiteSpace(inputString))
        {
            return null;
        }

        StringBuilder result = new StringBuilder();
        bool spaceFound = false;

        for (int i = 0; i < inputString.Length; i++)
        {
            char currentChar = inputString[i];

            if (currentChar == ' ' || currentChar == '\t')
            {
                // Leading blanks never set the flag because the result is still empty. Trailing
                // blanks are never written because a space is added only before the next visible
                // char. So "  a \t b  " becomes "a b". Only spaces and tabs count here; line
                // breaks are kept.
                spaceFound = result.Length > 0;
            }
            else
            {
                if (spaceFound)
                {
                    result.Append(' ');
                    spaceFound = false;
                }

                result.Append(currentChar);
            }
        }

        return result.ToString();
    }

    [return: NotNullIfNotNull(nameof(inputString))]
    public static string ConvertToOneLineWithoutExtraWhiteSpace(this string inputString)
    {
        if (string.IsNullOrWhiteSpace(inputString))
        {
            return null;
        }

        // Lines are joined with spaces first, and the remaining spaces and tabs are then
        // collapsed.
        return inputString.JoinLines().ClearExtraWhiteSpace();
    }

    #if !NETFRAMEWORK
    [GeneratedRegex(@"\s+")]
    #endif
    private static partial Regex SafeReportNameRegex();
}
