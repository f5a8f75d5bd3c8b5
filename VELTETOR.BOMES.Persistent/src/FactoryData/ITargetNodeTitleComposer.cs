/*
 * Produces a string suffix for a target node's title.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData;
public interface ITargetNodeTitleComposer
{
    string ComposeTargetNodeTitleSuffix();
}
