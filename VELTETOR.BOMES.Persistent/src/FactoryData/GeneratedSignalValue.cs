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
        /// <summary>
        /// DotLiquid templates render this value as the ToString result; no property is exposed to
        /// templates.
        /// </summary>
        public object ToLiquid()
        {
            return ToString();
        }
    }
}
