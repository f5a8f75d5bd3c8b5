/*
 * Executes one loaded processing node each time a trigger fires. The node is identified by a code
 * and an id that are read from the trigger's data map under the two public keys, so whoever
 * schedules the trigger must set both. Any failure is rethrown to Quartz wrapped in
 * JobExecutionException.
 */
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.Trace;
using Quartz;

namespace VELTETOR.BOMES.TaskServer.Jobs
{
    public class ProcessingNodeExecutionJob : IJob
    {
        public const string NODE_CODE_DATA_MAP_KEY = "ProcessingNode.Code";
        public const string NODE_ID_DATA_MAP_KEY = "ProcessingNode.Id";
        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                string nodeCode = context.GetDataFromTriggerMap<string>(NODE_CODE_DATA_MAP_KEY);
                int nodeId = context.GetDataFromTriggerMap<int>(NODE_ID_DATA_MAP_KEY);
                await MonitoringBoardRunner.Instance.ExecuteLoadedProcessingNodeAsync(nodeId, nodeCode, context.CancellationToken);
            }
            catch (Exception ex)
            {
                throw new JobExecutionException(ex);
            }
        }
    }
}
