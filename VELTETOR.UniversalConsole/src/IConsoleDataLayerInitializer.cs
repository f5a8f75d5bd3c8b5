namespace VELTETOR.UniversalConsole;

/// <summary>
///     Console data layer initializer
/// </summary>
public interface IConsoleDataLayerInitializer
{
    /// <summary>
    ///     Indicates whether the data layer has been initialized
    /// </summary>
    bool IsDataLayerInitialized { get; }

    /// <summary>
    ///     Initializes data layer for the console application
    /// </summary>
    Task InitDataLayerAsync(ConsoleApplication application, ConsoleCommand command, CancellationToken cancellationToken = default);
}
