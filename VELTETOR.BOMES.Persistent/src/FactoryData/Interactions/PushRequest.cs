/*
 * Packages signal values to be written into one processing flow. Every Create overload ends in the
 * private constructor, which stores the flow and stamps DateCreated with the current time; the
 * bulk overloads then overwrite it with the receive time. Values are kept in a list sorted by
 * timestamp, and MinValue records the earliest timestamp seen. Overloads taking a flow end only
 * forward its ProcessingFlow.
 */
using System;
using System.Collections.Generic;

using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;

public class PushRequest : IPushRequest, IDataPacket
{
    public ProcessingFlow                     ProcessingFlow { get; }
    public DateTime                            DateCreated    { get; set; }
    /// <summary>
    /// Earliest timestamp among Values, not a signal value; stays default(DateTime) when built from
    /// an empty collection.
    /// </summary>
    public DateTime                            MinValue       { get; private set; }
    public SortedList<DateTime, ISignalValue> Values         { get; } = new();
    

    private PushRequest(ProcessingFlow flow)
    {

        ElrivioArgumentException.ThrowIfNull(flow, nameof(flow));

        this.ProcessingFlow      = flow;
        DateCreated              = DateTimeProvider.Now;
    }

    public static PushRequest Create(IProcessingFlowEnd flowEnd,
                                     Double             value,
                                     DateTime           timestamp)
    {
        return Create(flowEnd.ProcessingFlow,
                      value,
                      timestamp);
    }

    public static PushRequest Create(ProcessingFlow     flow,
                                     Double             value,
                                     DateTime           timestamp)
    {
        // The double is wrapped in a SignalValue and passed on, so both scalar overloads reach the
        // single-value path.
        SignalValue signalValue = new()
                                  {
                                      Timestamp = timestamp,
                                      Value     = value
                                  };
        return Create(flow, signalValue);
    }
    

    public static PushRequest Create(IProcessingFlowEnd flowEnd,
                                     ISignalValue       value)
    {
        return PushRequest.Create(flowEnd.ProcessingFlow,
                                  value);
    }

    public static PushRequest Create(ProcessingFlow flow,
                                     ISignalValue   value)
    {
        // Single-value requests keep the constructor's current time as DateCreated; MinValue is
        // simply that value's timestamp.
        return new PushRequest(flow)
               {
                   Values = { { value.Timestamp, value } }, 
                   MinValue  = value.Timestamp
               };
    }

    public static PushRequest Create(IProcessingFlowEnd         flowEnd,
                                     IDictionary<DateTime, double> values,
                                     DateTime                   dateRecieved)
    {
        return PushRequest.Create(flowEnd.ProcessingFlow,
                                  values,
                                  dateRecieved);
    }

    public static PushRequest Create(ProcessingFlow             flow,
                                     IDictionary<DateTime, double> values,
                                     DateTime                   dateRecieved)
    {
        PushRequest request = new(flow);
        request.DateCreated = dateRecieved;
        DateTime? minDate = null;
        foreach (var pair in values)
        {
            // SortedList.Add throws ArgumentException on a duplicate key, but keys taken from a
            // dictionary are already unique.
            request.Values.Add(pair.Key, new SignalValue(pair.Key, pair.Value));
            // Tracks the smallest key seen, e.g. keys 10:05, 10:01, 10:03 leave 10:01, which also
            // equals Values.Keys[0].
            if (!minDate.HasValue || minDate.Value > pair.Key) minDate = pair.Key;
        }
        if(minDate.HasValue) request.MinValue = minDate.Value;

        return request;
    }

    
    public static PushRequest Create(IProcessingFlowEnd       flowEnd,
                                     IEnumerable<ISignalValue> values,
                                     DateTime                 dateRecieved)
    {
        return PushRequest.Create(flowEnd.ProcessingFlow,
                                  values,
                                  dateRecieved);
    }

    public static PushRequest Create(ProcessingFlow           flow,
                                     IEnumerable<ISignalValue> values,
                                     DateTime                 dateRecieved)
    {
        DateTime? minDate = null;
        PushRequest request = new(flow);
        // DateCreated becomes the caller's receive time, replacing the constructor's current time.
        request.DateCreated = dateRecieved;
        foreach (var value in values)
        {
            // Unlike the dictionary overload, two values sharing a timestamp here make
            // SortedList.Add throw ArgumentException, and no request is returned.
            request.Values.Add(value.Timestamp, value);
            if (!minDate.HasValue || minDate.Value > value.Timestamp) minDate = value.Timestamp;
        }

        if (minDate.HasValue) request.MinValue = minDate.Value;

        return request;
    }

}
