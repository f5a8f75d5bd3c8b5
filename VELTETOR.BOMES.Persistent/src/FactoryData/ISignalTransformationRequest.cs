/*
 * Request that carries a read-only date range, from DateFrom to DateTo.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData;
public interface ISignalTransformationRequest
{
    DateTime DateFrom { get; }
    DateTime DateTo { get; }
}
