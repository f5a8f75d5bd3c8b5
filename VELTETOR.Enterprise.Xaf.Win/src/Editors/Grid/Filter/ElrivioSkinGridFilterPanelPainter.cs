/*
 * Paints an ElrivioGridView's filter panel with the close button always shown and extra buttons
 * drawn on top. On each info update the base layout runs first, then the view places its button
 * rectangles. After the base drawing, the stored-filter button is drawn; only when that button is
 * visible is the move button drawn as well, using one skin button painter. The panel's visual
 * bounds can be shifted horizontally by an offset that the view computes.
 */
using System.Drawing;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraGrid.Drawing;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Filter
{
    public class ElrivioSkinGridFilterPanelPainter : SkinGridFilterPanelPainter
    {
        private readonly SkinEditorButtonPainter customButtonPainter;

        public ElrivioSkinGridFilterPanelPainter(ElrivioGridView provider) : base(provider)
        {
            View = provider;
            // The button painter takes the default active look and feel once, here, rather than
            // per control.
            customButtonPainter = new SkinEditorButtonPainter(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel);
        }

        protected override Rectangle CalcVisualBounds(FilterPanelInfoArgsBase e, Rectangle client)
        {
            var result = base.CalcVisualBounds(e, client);

            var offsetX = View.CalcFilterVisibleRectangleOffsetX();
            // A non-zero offset from the view moves the panel's visual bounds along X; zero keeps
            // the base bounds.
            if (offsetX != 0)
                result.X += offsetX;

            return result;
        }

        protected override ObjectInfoArgs UpdateInfo(ObjectInfoArgs e)
        {
            // ShowCloseButton is set before base.UpdateInfo so the base layout already includes
            // the close button.
            var filterPanelInfoArgs = e as GridFilterPanelInfoArgs;

            //Show always CloseButton
            filterPanelInfoArgs.ShowCloseButton = true;

            var result = base.UpdateInfo(e);

            // Button rectangles are computed after the base layout so they use its final bounds.
            View.UpdateButtonsRects(filterPanelInfoArgs, e.Bounds);

            return result;
        }

        public override void DrawObject(ObjectInfoArgs e)
        {
            base.DrawObject(e);

            // Custom buttons are drawn after the base panel, so they appear on top of it.
            DrawCustomButtons(e.Cache, e.Bounds.Y);
        }

        /// <summary>
        /// Typed view set in the constructor. It supplies the offset, the button rectangles and the
        /// stored buttons.
        /// </summary>
        public ElrivioGridView View { get; set; }

        private void DrawCustomButtons(GraphicsCache cache, int y)
        {
            var filterEditorButton = View.GetStoredFilterEditorButton();
            if (filterEditorButton is not null && filterEditorButton.Visible)
            {
                // Each button's info args get this paint pass's cache before they are drawn.
                filterEditorButton.ObjectInfo.Cache = cache;
                customButtonPainter.DrawObject(filterEditorButton.ObjectInfo);

                // The move button is drawn only alongside a visible stored-filter button.
                var moveFilterEditorButton = View.GetMoveStoredFilterEditorButton();
                if (moveFilterEditorButton is not null)
                {
                    moveFilterEditorButton.ObjectInfo.Cache = cache;
                    customButtonPainter.DrawObject(moveFilterEditorButton.ObjectInfo);
                }
            }
        }
    }
}
