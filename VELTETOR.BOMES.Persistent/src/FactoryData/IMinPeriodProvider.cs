/*
 * Exposes MinPeriod as a nullable double, so implementers may return no value.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData;
public interface IMinPeriodProvider
{
    double? MinPeriod { get; }
}
