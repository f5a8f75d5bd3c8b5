using VELTETOR.Utils.Security;
using VELTETOR.Utils.Security.Connection;
using Microsoft.Extensions.Configuration;

namespace VELTETOR.Utils.Configuration;

/// <summary>
/// Options that ConfigureOptions hands to its callback before the configuration is built.
/// </summary>
public class ConfigurationOptions
{
    /// <summary>
    /// Configuration builder that can be used for configuration source initialization that is loaded at the end of the configuration load
    /// </summary>
    public IConfigurationBuilder Builder { get; }

    /// <summary>
    /// When set, it will change default connection string encryption instance
    /// </summary>
    public IConnectionStringEncryption? ConnectionStringEncryption { get; set; } = new AesConnectionStringEncryption();

    /// <summary>
    /// The given builder is the one that gets built afterwards, so sources added through it become
    /// the final configuration.
    /// </summary>
    public ConfigurationOptions(IConfigurationBuilder builder)
    {
        Builder = builder;
    }
}
