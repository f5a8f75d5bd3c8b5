/*
 * Sets up the shared data layer once per initializer instance. InitDataLayerAsync asks the derived
 * class for a data layer factory and stores it in the static ConsoleDataLayer, together with a
 * unit-of-work factory created from it. DataLayerCommand reads that unit-of-work factory. Later
 * calls on the same instance return without doing anything.
 */
using VELTETOR.Enterprise.Xpo;
using VELTETOR.UniversalConsole;

namespace VELTETOR.Enterprise.UniversalConsole.Commands;

internal static class ConsoleDataLayer
{
    /// <summary>
    /// Both properties are static and shared by every command, and both are null until
    /// InitDataLayerAsync stores them.
    /// </summary>
    internal static IElrivioDataLayerFactory? DataLayerFactory { get; set; }
    internal static IUnitOfWorkFactory? UnitOfWorkFactory { get; set; }
}
public abstract class ElrivioConsoleDataLayerInitializer : IConsoleDataLayerInitializer
{
    public bool IsDataLayerInitialized { get; private set; }

    public Task InitDataLayerAsync(ConsoleApplication application, ConsoleCommand command, CancellationToken cancellationToken = default)
    {
        // The guard belongs to this instance, but the stored factories are static, so a second
        // initializer instance would overwrite them.
        if (IsDataLayerInitialized == false)
        {
            IElrivioDataLayerFactory? dataLayerFactory = CreateDataLayerFactory(application, command);

            if (dataLayerFactory == null)
            {
                // A null result throws here, leaving IsDataLayerInitialized false, so a later call
                // tries again.
                throw new InvalidOperationException($"{nameof(CreateDataLayerFactory)} must return {nameof(IElrivioDataLayerFactory)} instance!");
            }
            ConsoleDataLayer.DataLayerFactory = dataLayerFactory;
            ConsoleDataLayer.UnitOfWorkFactory = dataLayerFactory.CreateUnitOfWorkFactory();
            // Set only after both factories are stored; if CreateUnitOfWorkFactory throws,
            // DataLayerFactory is already assigned while the flag stays false.
            IsDataLayerInitialized = true;
        }

        return Task.CompletedTask;
    }

    protected abstract IElrivioDataLayerFactory CreateDataLayerFactory(ConsoleApplication application, ConsoleCommand command);
}
