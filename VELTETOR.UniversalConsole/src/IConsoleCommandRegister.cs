using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace VELTETOR.UniversalConsole;

/// <summary>
///     Console command register
/// </summary>
public interface IConsoleCommandRegister
{
    /// <summary>
    ///     Registers command
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="throwExceptionIfAlreadyRegistered">
    ///     Indicates whether an exception should be thrown
    ///     if a command with the same name has already been registered.
    /// </param>
    void RegisterCommand<T>(bool throwExceptionIfAlreadyRegistered = true) where T : ConsoleCommand, new();

    /// <summary>
    ///     Registers command using delegate for create an instance
    /// </summary>
    /// <param name="commandType"></param>
    /// <param name="createCommand"></param>
    /// <param name="throwExceptionIfAlreadyRegistered">
    ///     Indicates whether an exception should be thrown
    ///     if a command with the same name has already been registered.
    /// </param>
    void RegisterCommand(Type commandType, Func<ConsoleCommand> createCommand,
        bool throwExceptionIfAlreadyRegistered = true);

    /// <summary>
    ///     Searches for and registers all commands from the given set.
    /// </summary>
    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    void RegisterCommands(Assembly assembly);
}
