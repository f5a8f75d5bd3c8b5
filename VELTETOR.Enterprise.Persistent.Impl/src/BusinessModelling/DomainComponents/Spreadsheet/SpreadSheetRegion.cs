namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents.Spreadsheet
{
    public class SpreadSheetRegion
    {
        public SpreadSheetRegion(int leftColumnIndex, int topRowIndex, int worksheetIndex)
        {
            LeftColumnIndex = leftColumnIndex;
            TopRowIndex = topRowIndex;
            WorksheetIndex = worksheetIndex;
            // Off by default, so the top row is read as data.
            ColumnHeadersAreIncludedInRegion = false;
        }

        /// <summary>
        /// Column headers are automatically added to the resulting datatable
        /// </summary>
        public bool ColumnHeadersAreIncludedInRegion { get; set; }

        /// <summary>
        /// Anchor 
        /// </summary>
        public int TopRowIndex { get; set; }
        /// <summary>
        /// Anchor 
        /// </summary>
        public int LeftColumnIndex { get; set; }
        /// <summary>
        /// Zero means last column with data in datasheet
        /// </summary>
        public int RightColumnIndex { get; set; }

        /// <summary>
        /// Zero means last with data in datasheet
        /// </summary>
        public int BottomColumnIndex { get; set; }

        public int WorksheetIndex { get; set; }

        public int DataTableIndex { get; set; }
        /// <summary>
        /// Skips the header row when headers are in the region. For example, TopRowIndex 3 with
        /// headers gives 4.
        /// </summary>
        public int TopDataRowIndex { get { return TopRowIndex + (ColumnHeadersAreIncludedInRegion ? 1 : 0); } }
        public bool IsRegionFixed { get; set; }
    }
}
