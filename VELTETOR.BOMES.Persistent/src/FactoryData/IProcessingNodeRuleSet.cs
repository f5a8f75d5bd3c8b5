/*
 * Read-only node rules: four pull and push permission flags, a pullable-input requirement, and
 * minimum and maximum input and output counts stored as bytes (0 to 255).
 */
namespace VELTETOR.BOMES.Persistent.FactoryData;
public interface IProcessingNodeRuleSet
{
    bool CanPullFromSourceNode { get; }
    bool CanSourcePushToThisNode { get; }
    bool CanTargetPullFromThisNode { get; }
    bool CanPushToTargetNode { get; }
    bool IsPullableInputRequired { get; }
    byte MaxInputCount { get; }
    byte MaxOutputCount { get; }
    byte MinInputCount { get; }
    byte MinOutputCount { get; }
}
