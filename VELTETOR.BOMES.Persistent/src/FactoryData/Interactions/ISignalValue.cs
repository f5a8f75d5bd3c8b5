/*
 * A timestamped double value that DotLiquid templates can render through ILiquidizable.
 */
using DotLiquid;

namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;

public interface ISignalValue : ILiquidizable
{
    DateTime Timestamp {  get; }
    double  Value {  get; }
}
