/*
 * Event arguments that carry a language code and a list of cron expression templates to the
 * event's handlers.
 */
using System;
using System.Collections.Generic;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;

namespace VELTETOR.Enterprise.BusinessModelling.TaskServer;

public class CronExpressionTemplateCustomArgs:EventArgs {
    /// <summary>
    /// Only code in the same assembly can set the language code, while handlers can replace the
    /// template list.
    /// </summary>
    public string LanguageCode{ get; internal set; }
    public List<CronExpressionTemplate> Templates { get; set; }
}
