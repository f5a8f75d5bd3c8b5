/*
 * Builds definition objects from a script component or a script by copying their properties into a
 * new ScriptComponentDefinition or ScriptDefinition.
 */
using VELTETOR.Enterprise.BusinessModelling.Scripting;

namespace VELTETOR.Enterprise;

public static class ScriptingExtension
{
    public static ScriptComponentDefinition ToDefinition(this IScriptComponent component)
    {
        // The component's SourceCode becomes the definition's Content.
        return new ScriptComponentDefinition()
        {
            Content = component.SourceCode,
            References = component.References
        };
    }
    public static ScriptDefinition ToDefinition(this IScript script)
    {
        // Each call creates a new definition, so later edits to the script are not reflected in
        // it.
        return new ScriptDefinition()
        {
            Guid = script.Guid,
            Name = script.Name,
            Code = script.Code,
            ScriptEvent = script.ScriptEvent,
            OrderIndex = script.OrderIndex,
            References = script.References,
            SourceCode= script.SourceCode,
            ObjectType=script.ObjectType
        };
    }
}
