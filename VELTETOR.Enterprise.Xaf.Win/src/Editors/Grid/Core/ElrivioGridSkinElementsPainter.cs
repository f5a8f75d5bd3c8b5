using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid.Drawing;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.Drawing;
using DevExpress.XtraPrinting;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Core
{
    /// <summary>
    /// Elements painter that hands the custom filter panel painter to ElrivioGridView instances only.
    /// </summary>
    public class ElrivioGridSkinElementsPainter : GridSkinElementsPainter
    {
        public ElrivioGridSkinElementsPainter(BaseView view) : base(view) { }

        protected override ObjectPainter CreateFilterPanelPainter()
        {
            if (View is ElrivioGridView gridView)
                return new Filter.ElrivioSkinGridFilterPanelPainter(gridView);

            return base.CreateFilterPanelPainter();
        }
    }
}
