/*
 * Pairs the read loop's task with the token source that cancels it.
 */
using System.Threading.Tasks;

namespace VELTETOR.Ecdac.Internal
{
    internal class ReadTask
    {
        public CancellationTokenSource CancellationTokenSource { get; } = new();

        public Task? Task { get; set; }
    }
}
