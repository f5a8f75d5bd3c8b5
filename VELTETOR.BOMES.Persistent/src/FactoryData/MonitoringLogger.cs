/*
 * Writes one monitoring log row straight to the data layer with an insert statement. The row
 * carries the current time, the given type, node id and message, and the event type fixed at
 * construction. The MonitoringLog class info is resolved lazily from the data layer's dictionary
 * and cached. Any failure while building or running the insert is swallowed, so logging never
 * surfaces an error to the caller.
 */
using DevExpress.Xpo;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;
using VELTETOR.Enterprise.Xpo.DB;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.FactoryData;

public class MonitoringLogger : IMonitoringLogger
{
    public IDataLayer DataLayer { get; }

    private XPClassInfo _xpClassInfo;
    private XPClassInfo XPClassInfo
    {
        get
        {
            // The cast requires the data layer to implement IXPDictionaryProvider. This getter is
            // first reached inside LogAsync's try, so a failed cast there is swallowed too.
            _xpClassInfo ??= ((IXPDictionaryProvider)DataLayer).Dictionary.GetClassInfo(typeof(MonitoringLog));
            return _xpClassInfo;
        }
    }

    private ProcessingNodeEventType EventType { get; }

    public MonitoringLogger(IDataLayer dataLayer, ProcessingNodeEventType eventType)
    {
        DataLayer = dataLayer;
        EventType = eventType;
    }

    public async Task LogAsync(MonitoringLogType type, int processingNodeId, string message)
    {
        try
        {
            // The node is stored by id, and the message is cut to the column size first.
            var insertStatement = ElrivioInsertStatement.Create(XPClassInfo)
                .WithProperty(nameof(MonitoringLog.DateOccured),  DateTimeProvider.Now)
                .WithProperty(nameof(MonitoringLog.MonitoringLogType), type)
                .WithProperty(nameof(MonitoringLog.ProcessingNode), processingNodeId)
                .WithProperty(nameof(MonitoringLog.ProcessingNodeEventType), EventType)
                .WithProperty(nameof(MonitoringLog.Message), message.Truncate(MonitoringLog.MessagePropertySize));

            await DataLayer.ModifyDataAsync(insertStatement);
        }
        catch
        {
            // users should not see error related to monitoring faults
        }
    }
}
