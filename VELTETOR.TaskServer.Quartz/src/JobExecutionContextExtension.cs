/*
 * Shortcuts that read typed values through JobDataMapExtension.GetData from one of three maps in
 * the running job's context: the job detail's map, the trigger's map or the merged map. Overloads
 * with a default return it for a missing key or a null value.
 */
using Quartz;

namespace VELTETOR;

public static class JobExecutionContextExtension
{
    public static T GetDataFromJobMap<T>(this IJobExecutionContext context, string key)
    {
        return context.JobDetail.JobDataMap.GetData<T>(key);
    }

    public static T GetDataFromJobMap<T>(this IJobExecutionContext context, string key, T defaultValue)
    {
        return context.JobDetail.JobDataMap.GetData(key, defaultValue);
    }

    public static T GetDataFromTriggerMap<T>(this IJobExecutionContext context, string key)
    {
        return context.Trigger.JobDataMap.GetData<T>(key);
    }

    public static T GetDataFromTriggerMap<T>(this IJobExecutionContext context, string key, T defaultValue)
    {
        return context.Trigger.JobDataMap.GetData(key, defaultValue);
    }

    /// <summary>
    /// In the merged map, Quartz lets a trigger entry override a job entry with the same key.
    /// </summary>
    public static T GetDataFromMergedMap<T>(this IJobExecutionContext context, string key)
    {
        return context.MergedJobDataMap.GetData<T>(key);
    }

    public static T GetDataFromMergedMap<T>(this IJobExecutionContext context, string key, T defaultValue)
    {
        return context.MergedJobDataMap.GetData(key, defaultValue);
    }
}
