/*
 * Bundles what one push call needs: the request and its timestamped values, diagnostics, the
 * monitoring logger, and a response builder created from the same request. It also records when
 * the context was created.
 */
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;

namespace VELTETOR.BOMES.Persistent.FactoryData
{
    /// <summary>
    /// NOTE - all asynchronous tasks which modifying data must be finished before exiting procedure. 
    /// </summary>
    public class PushContext
    {
        public DateTime StartDate { get; }
        public IPushRequest Request { get; }
        public IBoardDiagnostics Diagnostics { get; }
        public IMonitoringLogger MonitoringLogger { get; }
        public PushResponseBuilder ResponseBuilder { get; }

        /// <summary>
        /// Returns the request's own list without copying, so changes made through either are seen
        /// by both. A null request makes this getter throw.
        /// </summary>
        public SortedList<DateTime, ISignalValue> Values => Request.Values;

        public PushContext(IPushRequest request, IBoardDiagnostics diagnostics, IMonitoringLogger monitoringLogger)
        {
            StartDate = DateTimeProvider.Now;
            Request = request;
            Diagnostics = diagnostics;
            MonitoringLogger = monitoringLogger;
            ResponseBuilder = new PushResponseBuilder(request);
        }
    }
}
