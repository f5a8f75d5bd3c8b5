using System.Reflection;
using System.Runtime.Loader;

namespace VELTETOR.Enterprise.Scripting
{
    /// <summary>
    /// Compiles C# script code into an assembly, with the references gathered from a host
    /// (entry) assembly.
    /// </summary>
    public interface IScriptingCompiler
    {
        /// <summary>
        /// Compiles an <see cref="Assembly"/> out of the provided code and loads it into the
        /// context, or into the default context when none is given.
        /// </summary>
        /// <exception cref="System.InvalidOperationException"/>
        Assembly CompileAssembly(string assemblyCode, string assemblyName = "ScriptingCompilation", AssemblyLoadContext context = null, Assembly entryAssembly = null, ElrivioPlatform platform = ElrivioPlatform.x64);

        /// <summary>
        /// Gathers and keeps the references of the entry assembly, so later compilations skip the
        /// walk over its reference graph.
        /// </summary>
        void CacheReferencedAssemblies(Assembly entryAssembly = null);
    }
}
