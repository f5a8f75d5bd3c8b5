using VELTETOR.Utils;

namespace VELTETOR.UniversalConsole;

/// <summary>
///     Data layer implementation for <see cref="ConsoleApplication" />.
/// </summary>
public interface IDataLayerConsole
{
    /// <summary>
    ///     Registers data layer initializer.
    /// </summary>
    /// <param name="dataLayerInitialier"></param>
    /// <param name="throwExceptionIfAlreadyRegistered">
    ///     Indicates wheter the exception can be thrown if the initializer has been already registered.
    /// </param>
    void RegisterDataLayerInitializer(IConsoleDataLayerInitializer dataLayerInitialier, bool throwExceptionIfAlreadyRegistered = true);
}
