/*
 * Builds a ConsoleLogSink from a configuration section when IsEnabled accepts it, taking the level
 * from the section's 'Level' key; a disabled section yields null instead of a sink.
 */
using VELTETOR.Utils;
using Microsoft.Extensions.Configuration;
using VELTETOR.Utils.Logging;

namespace VELTETOR.Enterprise.Utils.Console
{
    public class ConsoleLogSinkFactory : ElrivioLogSinkFactory
    {
        public override string AppConfigKey => "ConsoleLogSinkFactory";

        public override ILogSink? CreateSink(IConfigurationSection section)
        {
            if (IsEnabled(section))
            {
                return new ConsoleLogSink(ReadLevelFromAppConfig(section, "Level"));
            }

            return null;
        }
    }
}
