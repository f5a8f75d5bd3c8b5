/*
 * A signal value that also carries a DateStart. Its text form shows the value and its timestamp in
 * general date-time format, and DotLiquid templates render it as that same string.
 */
using DotLiquid;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using System;

namespace VELTETOR.BOMES.Persistent.FactoryData
{
    public class GeneratedSignalValue : ISignalValue, ILiquidizable
    {
        public DateTime DateStart { get; set; }
        public DateTime Timestamp { get; set; }
        public double Value { get; set; }

        public override string ToString()
        {
            // The same text as SignalValue: the value and its timestamp.
            return $"{Value} ({Timestamp:G})";
        }

        public object ToLiquid()
        {
            return ToString();
        }
    }
}
