using System.Reflection;

namespace VELTETOR.Enterprise;

/// <summary>
/// Class of VELTETOR.Enterprise.Base utils for application information
/// </summary>
public static class ElrivioInfo
{
    private const string DEVELOPMENT_FILE_NAME = ".development";

    /// <summary>
    /// Application product information attribute
    /// </summary>
    private static ProductInfoAttribute? ProductInfoAttribute { get; set; }

    /// <summary>
    /// Cache of <see cref="ProductInfoAttribute"/>
    /// </summary>
    /// <returns>Cached <see cref="ProductInfoAttribute"/></returns>
    private static ProductInfoAttribute? GetAttribute()
    {
        // The attribute is read once and cached; if the assembly has none, the lookup repeats on
        // every call and returns null.
        if (ProductInfoAttribute == null)
        {
            ProductInfoAttribute = typeof(ElrivioInfo)
                .Assembly.GetCustomAttribute<ProductInfoAttribute>();
        }

        return ProductInfoAttribute;
    }

    /// <summary>
    /// Application version as string (format VersionPrefix-VersionSuffix)
    /// </summary>
    public static string? VersionString
    {
        get { return GetAttribute()?.VersionString; }
    }

    /// <summary>
    /// Application version
    /// </summary>
    public static Version? Version
    {
        get
        {
            // Only the prefix is parsed, since Version.Parse throws if the string is not purely
            // numeric, e.g. when it carries a "-suffix" part as the summary describes.
            if (VersionString == null)
                return null;
            return Version.Parse(VersionString.Split('-')[0]);
        }
    }

    /// <summary>
    /// Application file version as string (format AssemblyVersion.FileVersionSuffix)
    /// </summary>
    public static string? FileVersionString
    {
        get { return GetAttribute()?.FileVersionString; }
    }

    /// <summary>
    /// Application file version
    /// </summary>
    public static Version? FileVersion
    {
        get
        {
            if (FileVersionString == null)
                return null;
            return Version.Parse(FileVersionString);
        }
    }

    /// <summary>
    /// Application build configuration
    /// </summary>
    public static string? Configuration
    {
        get { return GetAttribute()?.Configuration; }
    }

    /// <summary>
    /// Application have development mode of not
    /// </summary>
    /// <remarks>This method lookups for development file in assembly root
    /// and detect application run-time mode</remarks>
    /// <returns>Is application in development mode or not</returns>
    public static bool IsDevelopmentMode()
    {
        // Result is cached after the first call, so creating or deleting the marker file later has
        // no effect until restart.
        if (_isDevelopment == null)
        {
            string assemblyLocation = Assembly.GetExecutingAssembly()?.Location;
            // Location can be empty, for example for single-file or in-memory assemblies; that
            // case counts as not development.
            if (string.IsNullOrWhiteSpace(assemblyLocation))
            {
                _isDevelopment = false;
            }
            else
            {
                string? assemblyDirectory = 
                    Path.GetDirectoryName(assemblyLocation);
                if (!string.IsNullOrWhiteSpace(assemblyDirectory))
                {
                    string? developmentFilePath = 
                        Path.Combine(assemblyDirectory, DEVELOPMENT_FILE_NAME);

                    if (developmentFilePath != null)
                    {
                        _isDevelopment = File.Exists(developmentFilePath);
                    }
                    else
                    {
                        _isDevelopment = false;
                    }
                }
                else
                {
                    _isDevelopment = false;
                }
            }
        }

        return _isDevelopment.Value;
    }
    private static bool? _isDevelopment;
}
