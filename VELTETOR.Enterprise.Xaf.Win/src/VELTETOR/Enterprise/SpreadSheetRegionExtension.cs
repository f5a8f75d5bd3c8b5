using DevExpress.Spreadsheet;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents.Spreadsheet;

namespace VELTETOR.Enterprise
{
    public static class SpreadSheetRegionExtension
    {

        /// <summary>
        /// Metoda vraci index ve sloupci, odkud bude osa regionu, abychom vedeli kam pridavat nove sloupce,
        /// kdyz jsou data na Worksheetu delsi nez je definic regionu.
        /// Pokud je region fixni, tak ta pozice je presne right index regionu. pokud je region dynamicky, tak se vraci
        /// left index regionu posunuty o pocet sloupcu tabulky
        /// </summary>
        /// <param name="spreadsheetRegion">region, pomoci ktereho se vypocte index</param>
        /// <param name="dataTable">tabulka se daty</param>
        public static int GetRightColumnIndex(this SpreadSheetRegion spreadsheetRegion, System.Data.DataTable dataTable)
        {
            // A fixed region keeps its stored right edge whatever the data width is.
            if (spreadsheetRegion.IsRegionFixed)
            {
                return spreadsheetRegion.RightColumnIndex;
            }
            // The dynamic right edge is inclusive. For example, left 2 and 5 data columns give 2 +
            // 5 - 1 = 6.
            return spreadsheetRegion.LeftColumnIndex + dataTable.Columns.Count - 1;
        }

        /// <summary>
        /// Metoda vraci index v radku, odkud bude spodni osa regionu, abychom vedeli kam pridavat nove radky,
        /// kdyz jsou data na Worksheetu delsi nez je definic regionu.
        /// Pokud je region fixni, tak ta pozice je presne spodni index regionu. pokud je region dynamicky, tak se vrací
        /// pocet radku dat worksheetu snizeny o top index regionu
        /// </summary>
        /// <param name="spreadsheetRegion">region</param>
        /// <param name="worksheet">worksheet</param>
        public static int GetBottomColumnIndex(this SpreadSheetRegion spreadsheetRegion, Worksheet worksheet)
        {
            // A fixed region keeps its stored bottom index whatever the sheet holds.
            if (spreadsheetRegion.IsRegionFixed)
            {
                return spreadsheetRegion.BottomColumnIndex;
            }
            // This is the row count of the used range minus the top row. For example, 20 used rows
            // and top 3 give 17.
            return worksheet.GetDataRange().RowCount - spreadsheetRegion.TopRowIndex;
        }
    }
}
