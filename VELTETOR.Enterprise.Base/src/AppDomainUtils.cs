using System;
using System.Collections.Generic;
using System.Reflection;

namespace VELTETOR.Enterprise
{
    /// <summary>
    /// Reflection over the assemblies loaded in the current application domain.
    /// </summary>
    public static class AppDomainUtils
    {
        /// <summary>
        /// Types of the loaded assemblies of the given source: the project's own assemblies (named VELTETOR…), and the
        /// DevExpress assemblies too when the source has the <see cref="AssemblySource.DevExpress"/> flag. A type that
        /// cannot be loaded is left out.
        /// </summary>
        public static IEnumerable<Type> GetTypesFromLoadedAssemblies(AssemblySource source)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                string name = assembly.GetName().Name ?? string.Empty;

                if (assembly.IsDynamic
                    || !(name.StartsWith("VELTETOR", StringComparison.Ordinal)
                         || (source.HasFlag(AssemblySource.DevExpress) && name.StartsWith("DevExpress", StringComparison.Ordinal))
                         || (source.HasFlag(AssemblySource.Modules) && name.StartsWith("XAF.Module", StringComparison.Ordinal))))
                {
                    continue;
                }

                Type?[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException exception)
                {
                    types = exception.Types;
                }

                foreach (Type? type in types)
                {
                    if (type != null)
                    {
                        yield return type;
                    }
                }
            }
        }
    }
}
