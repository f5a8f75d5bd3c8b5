/*
 * Assembly-level attribute that stores a configuration name, a version string and a file version
 * string, set once by the constructor and exposed as read-only properties.
 */
using System;
using VELTETOR.Enterprise;

namespace VELTETOR.Enterprise
{
    /// <summary>
    /// AllowMultiple = false allows at most one instance per assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
    internal sealed class ProductInfoAttribute : Attribute
    {
        public string Configuration
        {
            get;
        }

        public string VersionString
        {
            get;
        }

        public string FileVersionString
        {
            get;
        }

        public ProductInfoAttribute(string configuration, string version, string fileVersion) =>
            (Configuration, VersionString, FileVersionString) = (configuration, version, fileVersion);

    }
}
