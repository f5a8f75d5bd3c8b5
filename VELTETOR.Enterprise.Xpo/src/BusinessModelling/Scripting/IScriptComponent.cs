/*
 * Editable code-identified component with name, description, source code and references; unlike
 * IScript, its IsEnabled has no setter.
 */
namespace VELTETOR.Enterprise.BusinessModelling.Scripting
{
    public interface IScriptComponent : ICodeIdentifiedEditableObject
    {
        string Name { get; set; }
        string Description { get; set; }
        bool IsEnabled { get; }

        string SourceCode { get; set; }

        string References { get; set; }
    }
}
