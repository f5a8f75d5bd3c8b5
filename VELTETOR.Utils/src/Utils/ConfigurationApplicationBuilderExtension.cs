using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using System;
using VELTETOR.Utils.ApplicationBuilder;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Json;

namespace VELTETOR.Utils
{
    public static class ConfigurationApplicationBuilderExtension
    {
        /// <summary>
        /// Configures <see cref="AppConfigManager"/> with given <paramref name="options"/>.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="options"></param>
        public static TApplicationBuilder UseElrivioAppConfiguration<TApplicationBuilder>(this TApplicationBuilder builder, Action<ConfigurationOptions> options = null)
            where TApplicationBuilder : IApplicationBuilder
        {
            // Options are not applied now. They run inside a step handed to AddPrebuildStep.
            return builder.AddPrebuildStep(() =>
            {
                AppConfigManager.ConfigureOptions(options);
            });
        }

        public static IHostBuilder UseElrivioAppConfiguration(this IHostBuilder hostBuilder, Action<ConfigurationOptions> options)
        {
            return hostBuilder.ConfigureAppConfiguration((context, builder) =>
            {
                // Set before the options callback so that relative file paths it adds resolve
                // against the application directory.
                builder.SetExecutingAssemblyAsBasePath();

                var configurationOptions = new ConfigurationOptions(builder);
                options?.Invoke(configurationOptions);
                
                // To update some default (or previously set) configurations.
                IConfigurationRoot finalConfiguration = builder.Build();

                // The configuration built just above holds only the sources added so far. Sources
                // added by later ConfigureAppConfiguration callbacks are not seen here.
                AppConfigManager.ConfigureOptionsByExistingConfiguration(
                    finalConfiguration,
                    configurationOptions.ConnectionStringEncryption);
            });
        }

        /// <summary>
        /// Adds default configuration files (in following order);
        /// <list type="number">
        ///     <item>appsettings.json file,</item>
        ///     <item>appsettings.json file in the <paramref name="directory">given directory</paramref>,</item>
        ///     <item>appsettings.{machineName}.global.json file in the <paramref name="directory">given directory</paramref>,</item>
        ///     <item>appsettings.{machineName}.local.json file in the <paramref name="directory">given directory</paramref>.</item>
        /// </list>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="builder"></param>
        /// <param name="directory">standart configuration files' directory.</param>
        public static T AddDefaultJsonFiles<T>(this T builder, string directory = "Config")
            where T:IConfigurationBuilder
        {
            // Later files override earlier ones key by key, so on a machine named PC1 a value in
            // Config/appsettings.PC1.local.json wins over all others. The first two files are
            // required, and a missing one fails when the configuration is built. Paths are
            // relative to the builder's base path.
            builder.AddJsonFile($"appsettings.json");
            builder.AddJsonFile($"{directory}/appsettings.json");
            builder.AddJsonFile($"{directory}/appsettings.{Environment.MachineName}.global.json", optional:true);
            builder.AddJsonFile($"{directory}/appsettings.{Environment.MachineName}.local.json", optional:true);
            
            return builder;
        }
    }

  
}
