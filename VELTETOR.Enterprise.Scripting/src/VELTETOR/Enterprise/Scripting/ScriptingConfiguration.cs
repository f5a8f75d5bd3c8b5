/*
 * Holds process-wide settings read by the scripting compiler: which assembly-name prefixes are
 * kept out of script references, and which assembly serves as the scripting entry assembly.
 * Reference sets already stored in the compiler's cache are not rebuilt when these settings
 * change.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace VELTETOR.Enterprise.Scripting
{
    public static class ScriptingConfiguration
    {
        /// <summary>
        /// Entries are matched as prefixes of the full assembly name, so "Microsoft.CodeAnalysis"
        /// also excludes Microsoft.CodeAnalysis.CSharp.
        /// </summary>
        public static ReadOnlyCollection<string> UnsupportedAssemblyNames { get; private set; } = (new string[]
        {
            "Microsoft.Identity.Client",
            "Microsoft.CodeAnalysis",
            "System.Buffers",
            "System.Collections.Immutable",
            "System.Numerics.Vectors",
            "System.Reflection.Metadata",
            "System.Runtime.CompilerServices.Unsafe",
            "System.Text.Encoding.Codepages",
            "System.Threading.Tasks.Extensions",
            "System.Security.Principal.Windows",
            "System.Security.AccessControl",
            "System.Runtime.Loader"
        }).ToList().AsReadOnly();
        /// <summary>
        /// Replaces the whole list rather than adding to it, so callers who want the defaults kept
        /// must pass them again.
        /// </summary>
        public static void SetUnsupportedAssemblynames(string[] assemblyNames)
        {
            UnsupportedAssemblyNames = assemblyNames.ToList().AsReadOnly();
        }

        public static Assembly ScriptingEntryAssembly { get; private set; }

        public static void SetScriptingEntryAssembly(Assembly assembly)
        {
            ScriptingEntryAssembly = assembly;
        }
    }
}
