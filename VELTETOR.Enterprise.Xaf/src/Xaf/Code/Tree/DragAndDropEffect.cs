/*
 * Drag effects as bit values; All combines Copy, Move and Scroll but leaves out Link.
 */
namespace VELTETOR.Enterprise.Xaf.Code.Tree
{
    public enum DragAndDropEffect
    {
        Scroll = unchecked((int) 0x80000000),
        All = Copy | Move | Scroll,
        None = 0,
        Copy = 1,
        Move = 2,
        Link = 4
    }
}
