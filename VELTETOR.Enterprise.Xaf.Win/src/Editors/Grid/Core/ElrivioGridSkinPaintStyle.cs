/*
 * A skin paint style whose only change is that each view it serves gets an
 * ElrivioGridSkinElementsPainter. That painter supplies the custom filter panel painter when the
 * view is an ElrivioGridView.
 */
using DevExpress.LookAndFeel;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.Drawing;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Core
{
    public class ElrivioGridSkinPaintStyle : GridSkinPaintStyle
    {
        public ElrivioGridSkinPaintStyle() : base() { }

        public override GridElementsPainter CreateElementsPainter(BaseView view)
        {
            return new ElrivioGridSkinElementsPainter(view);
        }
    }
}
