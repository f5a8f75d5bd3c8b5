/*
 * Pairs a settable task slot with its own cancellation source, created up front.
 */
namespace VELTETOR.Ecdac.Internal;

internal sealed class ReadTask
{
    public Task? Task { get; set; }
    public CancellationTokenSource CancellationTokenSource { get; } = new();
}
