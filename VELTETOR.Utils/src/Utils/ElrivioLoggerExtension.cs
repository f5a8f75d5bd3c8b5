/*
 * Sets up logging. UseElrivioLogger swaps the builder's providers for a factory made by
 * ElrivioLoggerFactory.CreateFactory and registers that factory, plus one logger from it, as
 * services. LoadFromAppSettings reads the "ElrivioLogger" configuration section. For each child of
 * "Sinks" and then each child of "Modules", it looks up a sink factory or module by the key in the
 * child's "Factory" or "Module" value, so those must be registered on the IElrivioLoggingBuilder
 * before loading runs. The remaining overloads log an exception at a fixed level with a null
 * message.
 */
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;

namespace VELTETOR.Utils;

/// <summary>
/// Various logging extension methods.
/// </summary>
public static partial class ElrivioLoggerExtension
{
    /// <summary>
    /// Adds <see cref="ILogger"/> to the builder.
    /// </summary>
    /// <param name="builder">Builder.</param>
    /// <param name="options">Logging options.</param>
    /// <returns><paramref name="builder"/>.</returns>
    public static ILoggingBuilder UseElrivioLogger(this ILoggingBuilder builder, Action<IElrivioLoggingBuilder> options)
    {
        // Other providers are removed and the minimum is set to Trace, so filtering is left to the
        // ELRIVIO factory and its sinks.
        _ = builder.ClearProviders();
        _ = builder.SetMinimumLevel(Microsoft.Extensions.Logging.LogLevel.Trace);
        // The options callback is handed to CreateFactory unchanged, and the resulting factory is
        // the one instance shared by both registrations below.
        ILoggerFactory factory = ElrivioLoggerFactory.CreateFactory(options);

        // Necessary for the dependency injection.
        _ = builder.Services.AddSingleton(factory);
        // Registers a plain ILogger with the category "Undefined", so every consumer that asks for
        // a non-generic ILogger gets this same single logger instance.
        _ = builder.Services.AddSingleton(factory.CreateLogger("Undefined"));

        return builder;
    }

    /// <summary>
    /// Loads log sinks from the app settings file!
    /// </summary>
    /// <param name="builder">Builder.</param>
    /// <returns><paramref name="builder"/>.</returns>
    public static IElrivioLoggingBuilder LoadFromAppSettings(this IElrivioLoggingBuilder builder)
    {
        // A null section, a section that does not exist, or an Enabled value that reads as false
        // (with true passed as the default) all skip loading and return the builder untouched.
        IConfigurationSection? configSection = AppConfigManager.FindConfigurationSection("ElrivioLogger");
        if (configSection != null
            && configSection.Exists()
            && configSection.GetBoolean("Enabled", true))
        {
            // Sinks
            IConfigurationSection sinksSection = configSection.GetSection("Sinks");
            if (sinksSection.Exists())
            {
                // Children come in configuration order, and each child's key is used only as the
                // sink name in error messages.
                IConfigurationSection[] sections = sinksSection.GetChildren().ToArray();
                foreach (IConfigurationSection section in sections)
                {
                    // Any exception thrown while handling one sink stops the whole load, but sinks
                    // added before it stay on the builder.
                    HandleSinkSection(builder, section);
                }
            }

            // Modules
            IConfigurationSection modulesSection = configSection.GetSection("Modules");
            // Modules are processed only after every sink section has been handled.
            if (modulesSection.Exists())
            {
                IConfigurationSection[] sections = modulesSection.GetChildren().ToArray();
                foreach (IConfigurationSection section in sections)
                {
                    HandleModuleSection(builder, section);
                }
            }
        }

        return builder;
    }

    /// <summary>
    /// Turns one child of "Sinks" into a sink and adds it to the builder, or throws if the entry is
    /// malformed.
    /// </summary>
    private static void HandleSinkSection(IElrivioLoggingBuilder builder, IConfigurationSection? sinkSection)
    {
        // The Enabled check runs before the factory checks, so a disabled entry may omit or
        // misspell its Factory without raising an error.
        if (sinkSection == null
            || !sinkSection.Exists()
            || !sinkSection.GetBoolean("Enabled", true))
        {
            return;
        }

        string name = sinkSection.Key;

        // Factory
        const string factorySectionName = "Factory";
        // Example: an entry Sinks:File with Factory = "X" needs a factory registered under "X" in
        // builder.SinkFactories. The match follows that dictionary's comparer.
        IConfigurationSection factorySection = sinkSection.GetSection(factorySectionName);
        if (!factorySection.Exists())
        {
            throw new InvalidOperationException($"There must be factory type for log sink! Configuration path: {ElrivioLoggerConfigSectionName}.{ElrivioLoggerSinkConfigSectionName}.{name}");
        }
        // A Factory key that exists but holds only whitespace, or has only child keys and no
        // value, is rejected here.
        if (string.IsNullOrWhiteSpace(factorySection.Value))
        {
            throw new InvalidOperationException($"Factory type cannot be null or white space! Configuration path: {ElrivioLoggerConfigSectionName}.{ElrivioLoggerSinkConfigSectionName}.{name}.{factorySectionName}");
        }
        if (!builder.SinkFactories.TryGetValue(factorySection.Value, out ElrivioLogSinkFactory? factory))
        {
            throw new InvalidOperationException($"Sink factory with key '{factorySection.Value}' was not found in the logging builder! Use 'RegisterSinkLogFactory' method in the logging builder. Configuration path: {ElrivioLoggerConfigSectionName}.{ElrivioLoggerSinkConfigSectionName}.{name}.{factorySectionName}");
        }

        // The factory receives the whole sink section, so it can read its own settings. A null
        // result adds nothing and is not treated as an error.
        ILogSink? output = factory.CreateSink(sinkSection);
        if (output != null)
        {
            builder.AddLogSink(output);
        }
    }

    /// <summary>
    /// Unlike sinks, there is no null, existence or Enabled check here, so every child of "Modules"
    /// must name a registered module.
    /// </summary>
    private static void HandleModuleSection(IElrivioLoggingBuilder builder, IConfigurationSection moduleSection)
    {
        string name = moduleSection.Key;

        // Module
        const string moduleSectionName = "Module";
        // The variable reads the "Module" key, which holds the lookup key into builder.Modules.
        IConfigurationSection factorySection = moduleSection.GetSection(moduleSectionName);
        if (!factorySection.Exists())
        {
            throw new InvalidOperationException($"There must be Module type for logging module! Configuration path: {ElrivioLoggerConfigSectionName}.{ElrivioLoggerModuleConfigSectionName}.{name}");
        }
        if (string.IsNullOrWhiteSpace(factorySection.Value))
        {
            throw new InvalidOperationException($"Module type cannot be null or white space! Configuration path: {ElrivioLoggerConfigSectionName}.{ElrivioLoggerModuleConfigSectionName}.{name}.{moduleSectionName}");
        }
        if (!builder.Modules.TryGetValue(factorySection.Value, out ElrivioLoggingModule? module))
        {
            throw new InvalidOperationException($"Loggine module with key '{factorySection.Value}' was not found in the logging builder! Use 'RegisterModule' method in the logging builder. Configuration path: {ElrivioLoggerConfigSectionName}.{ElrivioLoggerModuleConfigSectionName}.{name}.{moduleSectionName}");
        }

        // The module gets the whole module section, not just its "Module" value, so it can read
        // any further settings under that entry.
        module.Handle(moduleSection);
    }
    



    #region Extensions

    /// <summary>
    /// Writes debug <paramref name="exception"/> to <paramref name="logger"/>.
    /// </summary>
    /// <param name="logger">Logger.</param>
    /// <param name="exception">Exception.</param>
    public static void LogDebug(this ILogger logger, Exception exception)
    {
        // This resolves to the LoggerExtensions.Log overload that takes a message, passing null as
        // the message. The exception object carries all the content, and the other overloads below
        // follow the same pattern.
        logger.Log(Microsoft.Extensions.Logging.LogLevel.Debug, exception, null);
    }

    /// <inheritdoc cref="LogDebug(ILogger, Exception)"/>
    public static void LogDebug(this ILogger logger, EventId eventId, Exception exception)
    {
        // Same as above, but with the caller's EventId attached so sinks can tell the entries
        // apart.
        logger.Log(Microsoft.Extensions.Logging.LogLevel.Debug, eventId, exception, null);
    }

    /// <summary>
    /// Writes information <paramref name="exception"/> to <paramref name="logger"/>.
    /// </summary>
    /// <param name="logger">Logger.</param>
    /// <param name="exception">Exception.</param>
    public static void LogInformation(this ILogger logger, Exception exception)
    {
        logger.Log(Microsoft.Extensions.Logging.LogLevel.Information, exception, null);
    }

    /// <inheritdoc cref="LogInformation(ILogger, Exception)"/>
    public static void LogInformation(this ILogger logger, EventId eventId, Exception exception)
    {
        logger.Log(Microsoft.Extensions.Logging.LogLevel.Information, eventId, exception, null);
    }

    /// <summary>
    /// Writes warning <paramref name="exception"/> to <paramref name="logger"/>.
    /// </summary>
    /// <param name="logger">Logger.</param>
    /// <param name="exception">Exception.</param>
    public static void LogWarning(this ILogger logger, Exception exception)
    {
        logger.Log(Microsoft.Extensions.Logging.LogLevel.Warning, exception, null);
    }

    /// <inheritdoc cref="LogWarning(ILogger, Exception)"/>
    public static void LogWarning(this ILogger logger, EventId eventId, Exception exception)
    {
        logger.Log(Microsoft.Extensions.Logging.LogLevel.Warning, eventId, exception, null);
    }

    /// <summary>
    /// Writes error <paramref name="exception"/> to <paramref name="logger"/>.
    /// </summary>
    /// <param name="logger">Logger.</param>
    /// <param name="exception">Exception.</param>
    public static void LogError(this ILogger logger, Exception exception)
    {
        logger.Log(Microsoft.Extensions.Logging.LogLevel.Error, exception, null);
    }

    /// <inheritdoc cref="LogError(ILogger, Exception)"/>
    public static void LogError(this ILogger logger, EventId eventId, Exception exception)
    {
        logger.Log(Microsoft.Extensions.Logging.LogLevel.Error, eventId, exception, null);
    }

    /// <summary>
    /// Writes critical <paramref name="exception"/> to <paramref name="logger"/>.
    /// </summary>
    /// <param name="logger">Logger.</param>
    /// <param name="exception">Exception.</param>
    public static void LogCritical(this ILogger logger, Exception exception)
    {
        logger.Log(Microsoft.Extensions.Logging.LogLevel.Critical, exception, null);
    }

    /// <inheritdoc cref="LogCritical(ILogger, Exception)"/>
    public static void LogCritical(this ILogger logger, EventId eventId, Exception exception)
    {
        logger.Log(Microsoft.Extensions.Logging.LogLevel.Critical, eventId, exception, null);
    }

    #endregion
}
