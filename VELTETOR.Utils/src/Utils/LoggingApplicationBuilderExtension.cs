using VELTETOR.Utils.ApplicationBuilder;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;

namespace VELTETOR.Utils;

/// <summary>
/// Various extension methods for logging and their classes and interfaces.
/// </summary>
public static class LoggingApplicationBuilderExtension
{
    /// <summary>
    /// Configures ELRIVIO logger for the VELTETOR.Utils.
    /// The logger cannot be used at the place where VELTETOR.Utils is used because the 
    /// call to static host (builder or runtime) must be made eralier.
    /// </summary>
    /// <typeparam name="T">Application builder.</typeparam>
    /// <param name="builder">Host instance.</param>
    /// <param name="action">Logging options.</param>
    /// <returns><paramref name="builder"/>.</returns>
    public static T UseElrivioLogging<T>(this T builder, Action<IElrivioLoggingBuilder> action) where T : IApplicationBuilder
    {
        // The factory is created in a prebuild step, not now, so that action runs at build time on
        // the configured builder.
        _ = builder.AddPrebuildStep(() => _ = ElrivioLoggerFactory.CreateFactory(action));
        return builder;
    }
    
    /// <summary>
    /// Configures <see cref="Microsoft.Extensions.Hosting"/> to use file logger.
    /// </summary>
    /// <param name="hostBuilder">Host instance.</param>
    /// <param name="options">Logging options.</param>
    /// <returns><paramref name="hostBuilder"/>.</returns>
    public static IHostBuilder UseElrivioLogging(this IHostBuilder hostBuilder, Action<IElrivioLoggingBuilder> options)
    {
        return hostBuilder.ConfigureServices((context, collection) =>
        {
            _ = collection.AddLogging(logging => logging.UseElrivioLogger(options));
        });
    }
}
