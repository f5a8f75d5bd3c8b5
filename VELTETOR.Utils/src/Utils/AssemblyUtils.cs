/*
 * Keeps a settable main-assembly reference, reads version strings from assembly attributes, and
 * loads every DLL in a directory. The version helpers use the attribute's first constructor
 * argument when present. Otherwise they fall back to the version in the assembly name, and give an
 * empty string if neither exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace VELTETOR.Utils
{
    public static class AssemblyUtils
    {
        public static void SetCurrentAssemblyAsEntryAssembly()
        {
            // GetCallingAssembly returns the assembly whose method called this one, so the call
            // must come directly from the assembly being registered.
            EntryAssembly = Assembly.GetCallingAssembly();
        }

        /// <summary>
        /// Gets/sets Main assembly.
        /// <remarks>It is not always <see cref="Assembly.GetEntryAssembly"/>. <br /> <b>Check <see cref="AssemblyUtils.EntryAssembly"/> documentation</b></remarks>
        /// </summary>
        public static Assembly EntryAssembly { get; set; }

        public static Version GetAssemblyVersion(Assembly assembly)
        {
            string strVersion = GetVersion(assembly, typeof(AssemblyVersionAttribute));
            // Version.Parse throws on an empty string or a non-numeric text such as "1.0-beta".
            return Version.Parse(strVersion);
        }

        /// <summary>
        /// Gets Assembly informational version. Gets AssemblyInformationalVersionAttribute of the assembly.
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns>version string.</returns>
        public static string GetAssemblyInformationalVersion(Assembly assembly)
        {
            return GetVersion(assembly, typeof(AssemblyInformationalVersionAttribute));
        }

        private static string GetVersion(Assembly assembly, Type attributeType)
        {
            string strVersion = string.Empty;
            var attr = assembly.CustomAttributes.FirstOrDefault(i => i.AttributeType == attributeType);
            // The null-conditional yields null when the attribute is absent. The check below also
            // covers an attribute whose first argument value is null.
            var customAttributeTypedArgument = attr?.ConstructorArguments.FirstOrDefault();

            if (customAttributeTypedArgument != null
                && customAttributeTypedArgument.Value.Value != null)
            {
                strVersion = customAttributeTypedArgument.Value.Value.ToString();
            }
            else
            {
                strVersion = assembly.GetName().Version?.ToString();
            }

            // A missing name version leaves strVersion null, and that is turned into an empty
            // string here.
            return strVersion??string.Empty;
        }

        [System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        public static Assembly[] LoadAssembliesFromDirectory(string directoryPath, bool throwExceptionIfDirectoryDoesNotExists = true)
        {
            var dir = new DirectoryInfo(directoryPath);

            if (!dir.Exists)
            {
                if (throwExceptionIfDirectoryDoesNotExists)
                {
                    throw new ArgumentException("Directory '" + dir.FullName + "' does not exists!", nameof(directoryPath));
                }

                // A missing directory gives an empty array only when the flag is false.
                return Array.Empty<Assembly>();
            }

            // Only the top directory is searched; subdirectories are ignored.
            var items = dir.GetFiles("*.dll");

            if (items.Length > 0)
            {
                var assemblies = new List<Assembly>();

                // Sorting by file name gives a fixed load order.
                foreach (var item in items.OrderBy(x => x.Name))
                {
                    // LoadFrom throws BadImageFormatException for a DLL that is not a managed
                    // assembly, and that stops the whole load.
                    var loadedAssembly = Assembly.LoadFrom(item.FullName);
                    assemblies.Add(loadedAssembly);
                }

                return assemblies.ToArray();
            }

            return Array.Empty<Assembly>();
        }
    }
}
