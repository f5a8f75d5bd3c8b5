using System.Reflection;

namespace VELTETOR.Utils.Assemblies
{
    /// <summary>
    /// Gives the main assembly of the running application, for code that needs it when
    /// <see cref="AssemblyUtils.EntryAssembly"/> has not been set.
    /// </summary>
    public class AssemblyLoader
    {
        /// <summary>
        /// The shared instance.
        /// </summary>
        public static AssemblyLoader Instance { get; } = new AssemblyLoader();

        /// <summary>
        /// Returns the process's entry assembly. It is null where no managed entry point started
        /// the process (for example a native host or some test runners).
        /// </summary>
        public Assembly GetAssembly()
        {
            return Assembly.GetEntryAssembly();
        }
    }
}
