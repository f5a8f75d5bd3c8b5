/*
 * On each firing, sends the running-nodes-count response through the task server's MQTT server,
 * using the shared unit-of-work factory. When no app instance exists, the run does nothing.
 * Failures reach Quartz wrapped in JobExecutionException.
 */
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.TaskServer.MQTT;
using VELTETOR.Enterprise.TaskServer.Impl;
using Quartz;

namespace VELTETOR.BOMES.TaskServer.Jobs
{
    [DisallowConcurrentExecution]
    public class TaskServerPingJob : IJob
    {
        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                if (TaskServerApp.Instance != null)
                {
                    await TaskServerToMqttMessageMapping.RunningNodesCountResponseAsync(new MqttMessageArgs(
                        TaskServerServiceImpl.UnitOfWorkFactory,
                        TaskServerApp.Instance.Mqtt4TaskServer.MqttServer, null));
                }
            }
            catch (Exception ex)
            {
                throw new JobExecutionException(ex);
            }
        }

    }
}
