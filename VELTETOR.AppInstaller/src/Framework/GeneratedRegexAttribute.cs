#if NETFRAMEWORK
using System.Collections.Concurrent;
using System.Reflection;

namespace System.Text.RegularExpressions
{
    /// <summary>
    /// .NET Framework has no regular expression source generator. This stands for its attribute,
    /// so the [GeneratedRegex] methods compile, and builds their Regex from it at run time (the
    /// methods' bodies are in the *.NetFramework.cs partial files).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class GeneratedRegexAttribute : Attribute
    {
        private static readonly ConcurrentDictionary<MethodInfo, Regex> Cache = new();

        public GeneratedRegexAttribute(string pattern)
            : this(pattern, RegexOptions.None)
        {
        }

        public GeneratedRegexAttribute(string pattern, RegexOptions options)
        {
            Pattern = pattern;
            Options = options;
        }

        public GeneratedRegexAttribute(string pattern, RegexOptions options, string cultureName)
            : this(pattern, options)
        {
            CultureName = cultureName;
        }

        public string CultureName { get; }

        public string Pattern { get; }

        public RegexOptions Options { get; }

        /// <summary>
        /// The Regex of the [GeneratedRegex] method of that name on the type, built once.
        /// </summary>
        internal static Regex For(Type type, string methodName)
        {
            MethodInfo method = type.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)!;
            return Cache.GetOrAdd(method, m =>
            {
                var attribute = m.GetCustomAttribute<GeneratedRegexAttribute>()!;
                return new Regex(attribute.Pattern, attribute.Options);
            });
        }
    }
}
#endif
