namespace VELTETOR.WebAPI;

/// <summary>
/// Represents the API agent information from the request headers.
/// </summary>
public class WebApiAgent
{
    /// <summary>
    /// Application name.
    /// </summary>
    public string Application { get; }

    /// <summary>
    /// Application version.
    /// </summary>
    public Version? Version { get; }

    /// <summary>
    /// Application version in string format.
    /// </summary>
    public string VersionInString { get; }

    /// <summary>
    /// Default constructor for the WebApiAgent class.
    /// </summary>
    /// <param name="application">Name of the application</param>
    /// <param name="version">Version of the application, can be empty if not provided</param>
    public WebApiAgent(string application, string version)
    {
        // Application may be an empty string when the header starts with a slash, for example
        // "/1.0".
        Application = application;
        VersionInString = version;
        // A version that fails to parse, such as "beta" or an empty string, leaves Version null
        // while VersionInString keeps the raw text.
        if (Version.TryParse(version, out var v))
        {
            Version = v;
        }
    }
}
