/*
 * Reads embedded manifest resources as text, creates empty files in the temp directory, derives a
 * default namespace from an assembly's simple name, and finds types or properties that carry a
 * given attribute. Both public text-reading overloads check their arguments and then call one
 * private overload. When a type is given, that overload prefixes the resource name with the type's
 * namespace. The namespace lookup first strips trailing version digits and then checks a fixed
 * mapping table. The multi-assembly property search merges the per-assembly results and keeps the
 * first entry found for each type.
 */
using System.Reflection;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System;

namespace VELTETOR.Utils
{
    /// <summary>
    /// This static class includes some utility methods for Assembly objects.
    /// </summary>
    public static class AssemblyExtension
    {
        #region Fields        

        /// <summary>
        /// Keys are stripped assembly names and are compared case-sensitively (ordinal). A name not
        /// found here is returned unchanged by GetDefaultNamespace.
        /// </summary>
        static readonly Dictionary<string, string> defaultNamespaceDictionary = new Dictionary<string, string>
            {
                { "VELTETOR.ELRIVIO.Base", "VELTETOR.ELRIVIO" },
                { "VELTETOR.Utils", "VELTETOR" },
                { "LicenseGeneratorWin", "VELTETOR" }
            };

        #endregion

        public static IEnumerable<string> GetResourcePaths(this Assembly assembly, string resourcePathPrefix)
        {
            // StartsWith(string) compares using the current culture. The filter is deferred, so it
            // runs only when the result is enumerated.
            return assembly.GetManifestResourceNames().Where(name => name.StartsWith(resourcePathPrefix));
        }

        public static string GetEmbeddedResourceTextContent(this Type type, string resourceName)
        {
            if (type == null)
            {
                // Only null is rejected here; an empty or whitespace name is rejected later by the
                // private overload.
                throw new ArgumentNullException("type", "Argument 'type' can not be NULL.");
            }

            if (resourceName == null)
            {
                throw new ArgumentNullException("resourceName", "Argument 'resourceName' can not be NULL.");
            }

            // Passing the type builds the lookup name from its namespace. For example, type
            // namespace "A.B" with "x.txt" becomes "A.B.x.txt".
            return GetEmbeddedResourceTextContent(type.Assembly, type, resourceName);
        }

        public static string GetEmbeddedResourceTextContent(this Assembly assembly, string resourceName)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException("assembly", "Argument 'assembly' can not be NULL.");
            }

            if (string.IsNullOrWhiteSpace(resourceName))
            {
                throw new ArgumentNullException("resourceName", "Argument 'resourceName' can not be NULL or whitespace.");
            }

            // A null type means resourceName is used as the complete manifest name, with no
            // prefix.
            return GetEmbeddedResourceTextContent(assembly, null, resourceName);
        }

        private static string GetEmbeddedResourceTextContent(Assembly assembly, Type type, string resourceName)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException("assembly", "Argument 'assembly' can not be NULL.");
            }

            if (string.IsNullOrWhiteSpace(resourceName))
            {
                throw new ArgumentNullException("resourceName", "Argument 'resourceName' can not be NULL or whitespace.");
            }

            string resource = null;
            // A type in the global namespace has a null Namespace, so the concatenation yields
            // ".x.txt".
            string fullResourceName = type == null ? resourceName : type.Namespace + "." + resourceName;

            // GetManifestResourceStream returns null when no resource has that exact name, and
            // that case is turned into an exception below.
            using (var stream = assembly.GetManifestResourceStream(fullResourceName))
            {
                if (stream == null)
                {
                    throw new InvalidOperationException("Resource with name '" + fullResourceName + "' was not found in the assembly " + assembly.FullName);
                }

                // StreamReader decodes as UTF-8 by default and switches encoding if the data
                // starts with a byte-order mark.
                using (var reader = new StreamReader(stream))
                {
                    resource = reader.ReadToEnd();
                }
            }

            return resource;
        }

        private static void CopyStream(Stream input, Stream output)
        {
            // Copies in 8 KB chunks until Read returns 0. Passing len to Write means a short final
            // read writes only the bytes actually read.
            var buffer = new byte[8 * 1024];
            int len;
            while ((len = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, len);
            }
        }

        public static string CreateTemporaryFile(string temporaryFileName)
        {
            // This overload deletes any existing file instead of throwing.
            return CreateTemporaryFile(temporaryFileName, throwExceptionIfFileAlreadyExists: false);
        }

        public static string CreateTemporaryFile(string temporaryFileName, bool throwExceptionIfFileAlreadyExists)
        {
            // Path.Combine returns temporaryFileName unchanged if it is an absolute path, so the
            // file is then created outside the temp directory.
            string temporaryFilePath = Path.Combine(Path.GetTempPath(), temporaryFileName);

            if (File.Exists(temporaryFilePath))
            {
                if (throwExceptionIfFileAlreadyExists)
                {
                    throw new InvalidOperationException("A new temporary file " + temporaryFilePath + " cannot be created because there is already a file on that location.");
                }

                // The file is deleted first so that FileMode.CreateNew below does not fail on it.
                File.Delete(temporaryFilePath);
            }

            // The stream is disposed immediately, which leaves an empty file. CreateNew still
            // throws IOException if a file appears at that path before this line runs.
            using (var fileStream = new FileStream(temporaryFilePath, FileMode.CreateNew)) { }
            return temporaryFilePath;
        }

        public static string GetDefaultNamespace(this Assembly assembly)
        {
            string defaultNamespace = null;

            // This check guarantees a non-empty string, which RemoveNamespaceVersion needs before
            // it calls Last().
            if (string.IsNullOrWhiteSpace(assembly.GetName().Name))
            {
                throw new FormatException("AssemblyName " + assembly.FullName + " is in wrong type !");
            }

            // removes version: 'ELRIVIO.Project1' --> 'ELRIVIO.Project'
            string nsTemp = RemoveNamespaceVersion(assembly.GetName().Name ?? String.Empty, assembly);

            // The lookup uses the stripped name, so "VELTETOR.Utils2" also maps to "VELTETOR".
            if (defaultNamespaceDictionary.TryGetValue(nsTemp, out string? newValue))
            {
                defaultNamespace = newValue;
            }
            else
            {
                defaultNamespace = nsTemp;
            }

            return defaultNamespace;
        }

        private static string RemoveNamespaceVersion(string ns, Assembly assembly)
        {
            // Trace: "Lib.2.0" loses '0', '.', '2', '.' and becomes "Lib". A name ending in '.'
            // without a digit is left unchanged. char.IsNumber also matches non-ASCII numeric
            // characters.
            if (char.IsNumber(ns.Last()))
            {
                // remove number and '.'
                while (char.IsNumber(ns.Last()) || ns.Last() == '.')
                {
                    ns = ns.Remove(ns.Length - 1, 1);

                    if (ns.Length == 0)
                    {
                        // An all-digit name such as "123" empties out here. Checking after each
                        // removal stops Last() from being called on an empty string.
                        throw new FormatException("AssemblyName " + assembly.FullName + " is in wrong type !");
                    }
                }
            }
            return ns;
        }

        /// <summary>
        /// Gets properties marked with <typeparamref name="T"/> for types defined in given assemblies.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="assemblies">The assemblies to search for members with <typeparamref name="T"/>.</param>
        /// <param name="includeInheritedProperties">If true, includes also all inherited properties.</param>
        /// <returns>Dictionary of types and their properties marked with <typeparamref name="T"/>.</returns>
        [System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        public static Dictionary<Type, IEnumerable<PropertyInfo>> GetPropertiesByAttribute<T>(this IEnumerable<Assembly> assemblies, bool includeInheritedProperties)
        {
            var propertiesAttrDict = new Dictionary<Type, IEnumerable<PropertyInfo>>();

            // A null sequence gives an empty dictionary.
            if (assemblies != null)
            {
                foreach (var asm in assemblies)
                {
                    foreach (var kvp in asm.GetPropertiesByAttribute<T>(includeInheritedProperties))
                    {
                        // A type key already present is skipped, so listing the same assembly
                        // twice does not make Add throw.
                        if (!propertiesAttrDict.ContainsKey(kvp.Key))
                        {
                            propertiesAttrDict.Add(kvp.Key, kvp.Value);
                        }
                    }
                }
            }

            return propertiesAttrDict;
        }

        /// <summary>
        /// Gets dictionary of types and their properties marked with <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="assembly">The assembly to search for members with <typeparamref name="T"/>.</param>
        /// <param name="includeInheritedProperties">If true, includes also all inherited properties.</param>
        [System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        public static Dictionary<Type, IEnumerable<PropertyInfo>> GetPropertiesByAttribute<T>(this Assembly assembly, bool includeInheritedProperties)
        {
            var propertiesAttrDict = new Dictionary<Type, IEnumerable<PropertyInfo>>();

            if (assembly != null)
            {
                // GetTypes throws ReflectionTypeLoadException if any type in the assembly fails to
                // load.
                var types = assembly.GetTypes();

                for (int i = 0; i < types.Length; i++)
                {
                    var type = types[i];
                    // Only public properties are returned, both instance and static, including
                    // inherited ones.
                    IEnumerable<PropertyInfo> properties = type.GetProperties();

                    if (!includeInheritedProperties)
                    {
                        properties = properties.Where(x => x.DeclaringType == type);
                    }

                    // A property matches only when exactly one T attribute is found, counting
                    // inherited ones. ToArray evaluates the reflection once, so Any and the stored
                    // value do not repeat it.
                    properties = properties.Where(item => item.GetCustomAttributes(typeof(T), true).Length == 1).ToArray();

                    if (properties.Any())
                    {
                        propertiesAttrDict.Add(type, properties);
                    }
                }
            }

            return propertiesAttrDict;
        }

        /// <summary>
        /// Gets <see cref="Type"/>'s in the <paramref name="assembly"/> with given <typeparamref name="T"/>.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
        public static IEnumerable<Type> GetTypesByAttribute<T>(this Assembly assembly)
        {
            // A null assembly returns null, not an empty sequence.
            IEnumerable<Type> result = null;

            if (assembly != null)
            {
                // inherit is false here, so only attributes applied directly to the type count.
                // Unlike GetTypes, the filter itself is deferred.
                result = assembly.GetTypes().Where(item => item.GetCustomAttributes(typeof(T), false).Length > 0);
            }

            return result;
        }
    }

}
