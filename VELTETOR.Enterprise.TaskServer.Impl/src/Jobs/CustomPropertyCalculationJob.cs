/*
 * Quartz job that reads a list of custom property ids from its trigger's data map and passes them
 * to ScheduledCustomPropertiesManager to be recalculated.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.CustomProperties;
using VELTETOR.Enterprise.Xpo;
using JetBrains.Annotations;
using Quartz;

namespace VELTETOR.Enterprise.TaskServer.Impl.Jobs
{
    [DisallowConcurrentExecution]
    public class CustomPropertyCalculationJob : TaskServerJob
    {
        protected override Task ExecuteJobAsync(IUnitOfWorkFactory uowFactory, CancellationToken cancellationToken)
        {
            // The ids are stored per trigger under the key "CustomPropertyIds", so one job class
            // can serve triggers that each name a different set of properties.
            var customPropertyIds = Context.GetDataFromTriggerMap<List<int>>("CustomPropertyIds");

            // If the trigger has no usable list, the run fails loudly instead of recalculating
            // nothing.
            if(customPropertyIds == null)
            {
                throw new InvalidOperationException("CustomPropertyCalculationJob must have a CustomPropertyIds list in trigger job data map!");
            }

            return ScheduledCustomPropertiesManager.RecalculateCustomPropertiesAsync(uowFactory, customPropertyIds!, cancellationToken);
        }
    }
}
