/*
 * Byte-sized choice of what DMS items are grouped by, with None as the zero value.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core
{
    public enum DmsGroupProperty : byte
    {
        None,
        DocumentType,
        FileType,
        Origin,
        Dynamic,
    }
}
