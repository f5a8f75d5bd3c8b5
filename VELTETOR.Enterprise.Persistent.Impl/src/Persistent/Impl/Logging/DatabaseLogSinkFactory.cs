/*
 * Builds a DatabaseLogSink from a configuration section only when the section is enabled, taking
 * the sink's level from its "Level" key; otherwise it returns null.
 */
using Microsoft.Extensions.Configuration;
using VELTETOR.Utils.Logging;

namespace VELTETOR.Enterprise.Persistent.Impl.Logging;

public class DatabaseLogSinkFactory : ElrivioLogSinkFactory
{
    public override string AppConfigKey => nameof(DatabaseLogSinkFactory);

    public override ILogSink? CreateSink(IConfigurationSection section)
    {
        if (IsEnabled(section))
        {
            return new DatabaseLogSink(ReadLevelFromAppConfig(section, "Level"));
        }
        return null;
    }
}
