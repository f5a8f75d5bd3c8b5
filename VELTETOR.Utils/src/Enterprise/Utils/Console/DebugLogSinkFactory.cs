/*
 * Builds a DebugLogSink from a configuration section when IsEnabled accepts it, reading the level
 * from the 'Level' key, and returns null for a disabled section.
 */
using VELTETOR.Enterprise.Utils.Diagnostics;
using Microsoft.Extensions.Configuration;
using VELTETOR.Utils.Logging;

namespace VELTETOR.Enterprise.Utils.Console
{
    public class DebugLogSinkFactory : ElrivioLogSinkFactory
    {
        public override string AppConfigKey => "DebugLogSinkFactory";

        public override ILogSink? CreateSink(IConfigurationSection section)
        {
            if (IsEnabled(section))
            {
                return new DebugLogSink(ReadLevelFromAppConfig(section, "Level"));
            }

            return null;
        }
    }
}
