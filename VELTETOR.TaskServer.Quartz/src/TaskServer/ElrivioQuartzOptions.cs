/*
 * Settings holder: a Quartz logging switch plus property name/value pairs.
 */
using System.Collections.Specialized;

namespace VELTETOR.TaskServer;

public class ElrivioQuartzOptions
{
    public bool IsQuartzLoggingEnabled { get; set; }
    public NameValueCollection Properties { get; init; } = new NameValueCollection();
}
