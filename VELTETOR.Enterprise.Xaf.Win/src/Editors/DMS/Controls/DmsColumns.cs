/*
 * Holds the grid columns a DMS list view works with: one property per document attribute, an
 * identity pair, and a list of unbound grouping columns. IsInitialized records whether this set
 * has been filled.
 */
using DevExpress.XtraGrid.Columns;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Controls
{
    public class DmsColumns
    {
        public bool IsInitialized { get; set; }

        public GridColumn ThumbnailColumn { get; set; }
        public GridColumn NameColumn { get; set; }
        public GridColumn OriginalNameColumn { get; set; }
        public GridColumn AnnotationColumn { get; set; }
        public GridColumn DocumentTypeColumn { get; set; }
        public GridColumn FileTypeColumn { get; set; }
        public GridColumn FileExtensionColumn { get; set; }
        public GridColumn SizeColumn { get; set; }
        public GridColumn DateInsertColumn { get; set; }
        public GridColumn DateCreatedColumn { get; set; }
        public GridColumn TagColumn { get; set; }
        public GridColumn OriginObjectIdColumn { get; set; }

        public GridColumn IdColumn { get; set; }
        public GridColumn GuidColumn { get; set; }
        /// <summary>
        /// Get-only and created with the instance, so it is never null; callers add to it rather
        /// than replacing it.
        /// </summary>
        public List<GridColumn> UnboundGroupingColumns { get; } = new List<GridColumn>();
    }
}
