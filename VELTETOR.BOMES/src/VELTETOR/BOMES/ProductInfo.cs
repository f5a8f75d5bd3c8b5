using System;
using System.Reflection;

namespace VELTETOR.BOMES
{
    /// <summary>
    /// Provides basic information about the product.
    /// </summary>
    public static class ProductInfo
    {
        //-------------------------------------------------------------------------------------------
        private static ProductInfoAttribute? ProductInfoAttribute { get; set; }



        //---------------------------------------------------------------------------------------
        //
        /// <summary>
        /// Gets the attribute ProductInfoAttribute.
        /// </summary>
        private static ProductInfoAttribute? GetAttribute()
        {
            // The lookup is cached lazily, but only a non-null result sticks: when the attribute
            // is absent the reflection call repeats on every access. Concurrent first calls may
            // each run the lookup; they store equal results.
            if (ProductInfoAttribute == null)
            {
                // Reads the attribute from this assembly only, not from the entry assembly, so the
                // values describe the assembly that contains ProductInfo.
                ProductInfoAttribute = typeof(ProductInfo).Assembly.GetCustomAttribute<ProductInfoAttribute>();
            }

            return ProductInfoAttribute;
        }


        //-------------------------------------------------------------------------------------------
        /// <summary>
        /// Returns the version. If the attribute is missing, returns null.
        /// </summary>
        public static string? VersionString
        {
            get
            {
                // Null when the attribute is absent; otherwise the raw string as written in the
                // attribute.
                return GetAttribute()?.VersionString;
            }
        }

        //-------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>The version.</value>
        public static Version? Version
        {
            get
            {
                if (VersionString == null)
                {
                    return null;
                }
                // Version.Parse throws FormatException on a malformed string such as "1.x", and
                // ArgumentException when fewer than two or more than four components are given;
                // "26.1" parses to major 26, minor 1.
                return Version.Parse(VersionString);
            }
        }


        //-------------------------------------------------------------------------------------------
        /// <summary>
        /// Returns the file version. If the attribute is missing, returns null.
        /// </summary>
        public static string? FileVersionString
        {
            get
            {
                // Null when the attribute is absent, otherwise the string given as the third
                // attribute argument.
                return GetAttribute()?.FileVersionString;
            }
        }

        //-------------------------------------------------------------------------------------------
        /// <summary>
        /// Returns the file version.
        /// </summary>
        public static Version? FileVersion
        {
            get
            {
                if (FileVersionString == null)
                {
                    return null;
                }
                // Parsed on every access without caching; the same FormatException and
                // ArgumentException rules as Version apply.
                return Version.Parse(FileVersionString);
            }
        }



        //-------------------------------------------------------------------------------------------
        /// <summary>
        /// Returns the configuration. If the attribute is missing, returns null.
        /// </summary>
        public static string? Configuration
        {
            get
            {
                // Null only when the attribute is missing; the value is whatever string the build
                // put into the attribute.
                return GetAttribute()?.Configuration;
            }
        }




        //-------------------------------------------------------------------------------------------
        /// <summary>
        /// Maximální počet uzlů v systému 
        /// </summary>
        public static int MaxNodeCount { get; set; } = 10;
    }



    /// <summary>
    /// Applied at most once per assembly, so GetAttribute finds either one instance or none.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
    internal sealed class ProductInfoAttribute(string configuration, string version, string fileVersion) : Attribute
    {
        public string Configuration { get; } = configuration;

        public string VersionString { get; } = version;

        public string FileVersionString { get; } = fileVersion;
    }
}
