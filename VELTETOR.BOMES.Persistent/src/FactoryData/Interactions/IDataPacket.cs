/*
 * A packet of values keyed by timestamp; SortedList allows one value per timestamp.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;
public interface IDataPacket
{
    SortedList<DateTime, ISignalValue> Values { get; }
}
