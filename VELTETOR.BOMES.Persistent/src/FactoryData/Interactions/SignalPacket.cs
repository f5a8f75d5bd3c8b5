/*
 * Obsolete packet type holding signal values in a sorted list keyed by timestamp, along with
 * MinValue, MaxValue and an internal IsComplete flag.
 */
using System.Runtime.CompilerServices;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;

[Obsolete("OBSOLETE")]
public class SignalPacket : SortedList<DateTime, ISignalValue>
{
    public ISignalValue? MinValue { get; set; }
    public ISignalValue? MaxValue { get; set; }
    internal bool IsComplete {get; set; }

    public SignalPacket()
    {

    }

    /// <summary>
    /// Builds a complete packet holding one value, which is both MinValue and MaxValue.
    /// </summary>
    public static SignalPacket Create(ISignalValue value)
    {
        var p = new SignalPacket
        {
            MinValue = value,
            MaxValue = value,
            IsComplete = true
        };

        p.Add(value.Timestamp, value);

        return p;
    }
}
