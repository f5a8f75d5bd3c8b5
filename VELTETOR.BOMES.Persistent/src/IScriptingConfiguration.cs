namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Settings of the board scripts.
/// </summary>
public interface IScriptingConfiguration
{
    bool IsAutoRecompileScriptEnabled { get; set; }

    double ScriptTestInputValue { get; set; }
}
