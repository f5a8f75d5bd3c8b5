#if NETFRAMEWORK
// .NET Framework has no AssemblyLoadContext. This is the smallest equivalent of the members the
// scripting code uses, so ScriptingCompiler and its callers build unchanged for net48: the
// compiled assembly is loaded from its bytes into the application domain, and it cannot be
// unloaded there.
using System.IO;
using System.Reflection;

namespace System.Runtime.Loader
{
    /// <summary>
    /// Stands in for System.Runtime.Loader.AssemblyLoadContext on .NET Framework.
    /// </summary>
    public class AssemblyLoadContext
    {
        /// <summary>
        /// The name and isCollectible are not used: assemblies are never collected on .NET Framework.
        /// </summary>
        public AssemblyLoadContext(string? name, bool isCollectible = false)
        {
        }

        /// <summary>
        /// Loads the assembly image read from the stream's current position.
        /// </summary>
        public Assembly LoadFromStream(Stream assembly)
        {
            using var memoryStream = new MemoryStream();
            assembly.CopyTo(memoryStream);
            return Assembly.Load(memoryStream.ToArray());
        }

        /// <summary>
        /// Does nothing: .NET Framework cannot unload an assembly from its application domain.
        /// </summary>
        public void Unload()
        {
        }
    }
}
#endif
