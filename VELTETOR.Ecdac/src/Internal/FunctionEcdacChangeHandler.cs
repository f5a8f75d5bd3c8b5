/*
 * Adapts a delegate to IEcdacChangeHandler by returning its task unchanged, so a delegate that
 * throws instead of returning a faulted task throws out of HandleAsync directly.
 */
namespace VELTETOR.Ecdac.Internal;

internal sealed class FunctionEcdacChangeHandler : IEcdacChangeHandler
{
    private Func<EcdacChange, CancellationToken, Task> Func { get; }


    public FunctionEcdacChangeHandler(Func<EcdacChange, CancellationToken, Task> func)
    {
        Func = func;
    }


    public Task HandleAsync(EcdacChange change, CancellationToken cancellationToken = default)
    {
        return Func.Invoke(change, cancellationToken);
    }
}
