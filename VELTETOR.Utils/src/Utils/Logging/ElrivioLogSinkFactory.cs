/*
 * Base for sink factories that turn a configuration section into an ILogSink: subclasses supply
 * the key the builder registers them under and the sink creation. The protected helpers read a
 * required level and an on/off switch.
 */
using VELTETOR.Utils.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Utils.Logging
{
    public abstract class ElrivioLogSinkFactory
    {
        public abstract string AppConfigKey { get; }

        public abstract ILogSink CreateSink(IConfigurationSection section);

        protected LogLevel ReadLevelFromAppConfig(IConfigurationSection sinkSection, string keyName = "Level")
        {
            var value = sinkSection.GetString(keyName, null);
            if (value == null)
            {
                throw new InvalidOperationException($"Key '{keyName}' was not found in the '{sinkSection.Key}' configuration section!");
            }
            return ConvertAppConfigValueToLogLevel(value);
        }

        /// <summary>
        /// Accepts "Everything" as an alias for Trace, otherwise anything Enum.TryParse accepts.
        /// That parse is case-sensitive and also takes numbers, so "Warning" and "3" both give
        /// Warning while "warning" fails, and the error lists every valid name.
        /// </summary>
        protected LogLevel ConvertAppConfigValueToLogLevel(string value)
        {
            if (value == "Everything")
            {
                return LogLevel.Trace;
            }
            else if (Enum.TryParse(value, out LogLevel result))
            {
                return result;
            }
            var allLevels = new List<string> { "Everything" };
            allLevels.AddRange(Enum.GetValues<LogLevel>().Select(x => x.ToString()));
            var levels = string.Join(", ", allLevels);
            throw new InvalidOperationException($"Value '{value}' is not recognized LogLevel! Available values: {levels}");
        }

        protected bool IsEnabled(IConfigurationSection section)
        {
            return section != null && section.Exists() && section.GetBoolean("Enabled", true);
        }
    }
}
