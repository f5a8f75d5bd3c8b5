/*
 * Produces a string suffix for a target node's code.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData;
public interface ITargetNodeCodeComposer
{
    string ComposeTargetNodeCodeSuffix();
}
