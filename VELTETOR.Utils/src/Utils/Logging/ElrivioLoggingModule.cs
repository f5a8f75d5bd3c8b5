/*
 * Base for handlers of a named configuration section: AppConfigKey names the section and Handle
 * processes it.
 */
using Microsoft.Extensions.Configuration;

namespace VELTETOR.Utils.Logging
{
    public abstract class ElrivioLoggingModule
    {
        public abstract string AppConfigKey { get; }

        public abstract void Handle(IConfigurationSection section);
    }
}
