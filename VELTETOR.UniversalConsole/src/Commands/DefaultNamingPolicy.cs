using VELTETOR.Utils;

namespace VELTETOR.UniversalConsole.Commands;

/// <summary>
/// Default policy that drops the "Command" suffix from the type name.
/// </summary>
internal class DefaultNamingPolicy : ICommandNamingPolicy
{
    private const string TRIMMED_END = "Command";

    /// <inheritdoc />
    public string GetCommandName(Type commandType)
    {
        // The shown code uses a string suffix overload from VELTETOR.Utils, so for example
        // "BuildCommand" becomes "Build".
        return commandType.Name.TrimEnd(TRIMMED_END);
    }
}
