/*
 * Byte-sized choice of what a grid copy puts on the clipboard: cell, row, or row with header.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
    public enum GridCopyToClipboardMode : byte
    {
        Cell,
        Row,
        RowAndHeader,
    }
}
