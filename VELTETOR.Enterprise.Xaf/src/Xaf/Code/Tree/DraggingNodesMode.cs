/*
 * Chooses single or multiple node dragging; the values start at 1, so there is no zero member.
 */
namespace VELTETOR.Enterprise.Xaf.Code.Tree
{
    public enum DraggingNodesMode
    {
        Single = 1,
        Multiple = 2
    }
}
