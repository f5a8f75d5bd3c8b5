namespace VELTETOR.UniversalConsole.Commands;

/// <summary>
///     Naming policy to generate command names
/// </summary>
public interface ICommandNamingPolicy
{
    /// <summary>
    ///     Generates command name
    /// </summary>
    string GetCommandName(Type commandType);
}
