/*
 * Exposes a single read-only boolean, EvaluateUpToNow, on implementing objects.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData;
public interface IEvaluateUpToNow
{
    bool EvaluateUpToNow { get; }
}
