/*
 * Reads this module's configuration section and, only when its "Tracing" flag is true, redirects
 * XPO tracing to the Elrivio logger. A missing flag counts as false.
 */
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Logging;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Logging;
using ConfigurationExtension = VELTETOR.Utils.ConfigurationExtension;

namespace VELTETOR.Enterprise.Xpo.Logging;

public class DevExpressLoggingModule : ElrivioLoggingModule
{
	public override string AppConfigKey => "DevExpressLoggingModule";

	public override void Handle(Microsoft.Extensions.Configuration.IConfigurationSection section)
	{
		var tracing = ConfigurationExtension.GetBoolean(section, "Tracing", false);
		if (tracing)
		{
			ElrivioLoggerXpoExtension.RedirectXpoTracingToElrivioLogger();
		}
	}
}
