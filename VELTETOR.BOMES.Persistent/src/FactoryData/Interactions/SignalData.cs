/*
 * Holds pulled signal values sorted by timestamp, with optional preceding and floating-window
 * values and a completeness flag.
 */
using System;
using System.Collections.Generic;

using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;

public class SignalData : IDataPacket
{
    public SortedList<DateTime, ISignalValue>  FloatingWindowValues { get; } = new();
    public SortedList<DateTime, ISignalValue>  Values               { get; }
    public ISignalValue?                      PrecedingValue        { get; set; }
    public ISignalValue?                      MinValue              { get; set; }
    public ISignalValue?                      MaxValue              { get; set; }
    public Boolean                            IsComplete            { get; set; }

    public SignalData()
    {
        // Parameterless construction leaves IsComplete false, and MinValue and MaxValue null,
        // until callers set them.
        this.Values = new SortedList<DateTime, ISignalValue>();
    }

    public SignalData(SortedList<DateTime, ISignalValue> values, Boolean isComplete = true)
    {
        this.Values     = values;
        this.IsComplete = isComplete;

        if (this.Values.Count > 0)
        {
            // Min and max are the first and last entries in timestamp order, so the earliest and
            // latest values; an empty list leaves both null.
            this.MinValue = this.Values.Values[0];
            this.MaxValue = this.Values.Values[^1];
        }
    }
}
