/*
 * View info that raises the grid's minimum row height by a fixed amount plus a font-size-dependent
 * amount scaled for DPI.
 */
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Core
{
    public class ElrivioGridViewInfo : GridViewInfo
    {
        /// <summary>
        /// Example: base 20, StaticAdd 0, ScaleFactor 2 and a row FontSizeDelta of 1 give 20 +
        /// ScaleVertical(2), which is 22 at 100% scaling. A negative delta lowers the height.
        /// </summary>
        public override int MinRowHeight => base.MinRowHeight + StaticAdd + ScaleDPI.ScaleVertical(ScaleFactor * View.Appearance.Row.FontSizeDelta);

        public int StaticAdd { get; set; }
        public int ScaleFactor { get; set; } = 2;

        public ElrivioGridViewInfo(GridView gridView) : base(gridView) { }

        protected override void UpdateFilterPanelInfo()
        {
            base.UpdateFilterPanelInfo();
        }
    }
}
