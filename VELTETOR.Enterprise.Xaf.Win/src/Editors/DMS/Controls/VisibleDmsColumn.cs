/*
 * Flag set of DMS columns to show, one bit each, combined with |: Size | Date is 16 + 32 = 48, and
 * None is empty.
 */
using System;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Controls
{
    [Flags]
    public enum VisibleDmsColumn
    {
        None = 0,
        
        Annotation = 1 << 0,
        DocumentType = 1 << 1,
        FileType = 1 << 2,
        FileExtension = 1 << 3,
        Size = 1 << 4,
        Date = 1 << 5,
        Origin = 1 << 6,
        Tags = 1 << 7,
        OriginalName = 1 << 8,

        Id = 1 << 9,
        Guid = 1 << 10,
    }
}
