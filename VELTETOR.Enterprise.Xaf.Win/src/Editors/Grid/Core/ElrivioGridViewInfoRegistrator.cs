/*
 * Registers the custom grid view type. It creates ElrivioGridView instances bound to one list
 * editor, pairs each view with an ElrivioGridViewHandler, and returns a single
 * ElrivioGridSkinPaintStyle whatever look and feel or style name is requested.
 */
using DevExpress.LookAndFeel;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Base.Handler;
using DevExpress.XtraGrid.Views.Grid;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Core
{
    public class ElrivioGridViewInfoRegistrator : GridInfoRegistrator
    {
        private readonly ElrivioGridListEditor _listEditor;
        private ElrivioGridSkinPaintStyle ps;

        public ElrivioGridViewInfoRegistrator(ElrivioGridListEditor listEditor) : base() { _listEditor = listEditor; }

        public override ViewPaintStyle PaintStyleByLookAndFeel(UserLookAndFeel lookAndFeel, string name)
        {
            // The style is created and added to PaintStyles only on the first call, so the
            // collection gets it once and later calls return the same instance.
            if (ps == null)
            {
                ps = new ElrivioGridSkinPaintStyle();
                PaintStyles.Add(ps);
            }
            return ps;
        }

        public override BaseView CreateView(GridControl grid)
        {
            // Each view receives the list editor given to this registrator's constructor.
            return new ElrivioGridView(_listEditor);
        }

        public override BaseViewHandler CreateHandler(BaseView view)
        {
            return new ElrivioGridViewHandler(view as ElrivioGridView);
        }
    }
}
