// Stands in for the font size delta of DevExpress.XtraGrid's GridView appearances, written from this project's callers
// (027's GridFontSizeChanger sets it between BeginUpdate and EndUpdate): the grid shows its rows in the row font grown by
// the delta once the view's update ends.
using System.Drawing;

namespace DevExpress.XtraGrid.Views.Grid
{
    public partial class GridView
    {
        public override void EndUpdate()
        {
            base.EndUpdate();
            var font = Appearance.Row.Font;
            var size = font.Size + Appearance.Row.FontSizeDelta;
            if (GridControl != null && GridControl.Font.Size != size) GridControl.Font = new Font(font.FontFamily, size, font.Style);
        }
    }
}
