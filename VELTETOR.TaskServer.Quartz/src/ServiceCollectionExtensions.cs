using System.Collections.Specialized;
using VELTETOR.TaskServer;
using VELTETOR.Utils.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Quartz;
using Quartz.Logging;

namespace VELTETOR;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers the delegate that adds Quartz services to the collection.
    /// Values from `Quartz` section in appSettings.json will automatically populate the `ElrivioQuartzOptions.Properties`.
    /// </summary>
    /// <param name="services">The service collection.</param>
    /// <param name="options">An <see cref="ElrivioQuartzOptions"/> to configure the provided <see cref="ElrivioQuartzOptions.Properties"/> and <see cref="ElrivioQuartzOptions.IsQuartzLoggingEnabled"/>.</param>
    /// <param name="configure">An <see cref="IServiceCollectionQuartzConfigurator"/> to configure Quartz specific options.</param>
    /// <returns>The configured service collection.</returns>
    public static IServiceCollection AddElrivioQuartz(
        this IServiceCollection services, 
        Action<ElrivioQuartzOptions>? options = default, 
        Action<IServiceCollectionQuartzConfigurator>? configure = default)
    {
        // Properties start from the Quartz configuration section; the options callback can then
        // replace or extend them.
        var elrivioQuartzOptions = new ElrivioQuartzOptions
        {
            Properties = ParsePropertiesFromAppSettings(),
            IsQuartzLoggingEnabled = false
        };

        if (options != null)
        {
            options.Invoke(elrivioQuartzOptions);
        }

        var result = services.AddQuartz(elrivioQuartzOptions.Properties, configure);

        // A process-wide static setting, so the last call wins for every scheduler in the process.
        // Quartz logging is off unless enabled.
        LogProvider.IsDisabled = !elrivioQuartzOptions.IsQuartzLoggingEnabled;

        return result;
    }

    private static NameValueCollection ParsePropertiesFromAppSettings()
    {
        var properties = new NameValueCollection();

        var quartzSection = AppConfigManager.GetConfigurationSection("Quartz");

        if (quartzSection.Exists())
        {
            // Only direct children of the section are read. A nested section has a null Value, so
            // it is added as a null property.
            foreach (var configurationSection in quartzSection.GetChildren())
            {
                if(!string.IsNullOrWhiteSpace(configurationSection.Key))
                {
                    properties.Add(configurationSection.Key, configurationSection.Value);
                }
            }
        }

        return properties;
    }


}
