/*
 * Quartz job that runs scheduled scripts. The trigger's data map holds an "Objects" list of
 * InMemoryCronObject entries, and for each entry the job asks the scripting context to run the
 * Quartz job identified by that entry's guid and name. Each script is isolated from the others, so
 * a failure is logged and the loop continues.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VELTETOR.Enterprise.TaskServer.Impl.Core;
using VELTETOR.Enterprise.Xpo;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Quartz;

namespace VELTETOR.Enterprise.TaskServer.Impl.Jobs
{
    [DisallowConcurrentExecution]
    public class ScriptJob : TaskServerJob
    {
        protected override async Task ExecuteJobAsync(IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken)
        {
            // A trigger with no "Objects" entry is a configuration error, so the job fails instead
            // of silently doing nothing.
            if (!Context.Trigger.JobDataMap.TryGetValue("Objects", out var objsValue))
            {
                throw new InvalidOperationException("ScriptJob doesn't have a 'Objects' list in trigger map.");
            }

            // The entry must be exactly a List<InMemoryCronObject>. Any other type throws, and the
            // message includes the actual type to help diagnosis.
            if (objsValue is not List<InMemoryCronObject> objs)
            {
                throw new InvalidOperationException("ScriptJob has a 'Objects' in trigger map. But it is not " +
                                                    $"of type List<InMemoryCronObject>. Current type: {objsValue.GetType()}");
            }

            foreach (var obj in objs)
            {
                // Errors are caught per entry, so one failing script does not stop the scripts
                // after it in the list.
                try
                {
                    // Scripting is checked before each entry. When it is disabled, every entry is
                    // skipped without any log message.
                    if (uowFactory.Scripting.IsEnabled)
                    {
                        await uowFactory.Scripting.Options.Context?.ExecuteQuartzJob(uowFactory, obj.ObjectGuid, obj.ObjectName, cancellationToken)!;
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(Logging.ElrivioLogSections.SCRIPTING, ex, $"An error occurred while executing script '{obj.ObjectName}' with guid '{obj.ObjectGuid}'");
                }
            }
        }
    }
}
