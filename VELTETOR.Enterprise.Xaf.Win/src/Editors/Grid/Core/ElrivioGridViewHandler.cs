/*
 * Mouse handler for ElrivioGridView that passes pointer activity to the view so its custom
 * filter-panel buttons can react to presses and show hot or normal states. On mouse down the base
 * handling runs first and the view then handles a press at that point. On move, up and leave the
 * button state is updated before the base handling.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.Handler;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Grid.Core
{
    public class ElrivioGridViewHandler : GridHandler
    {
        public ElrivioGridViewHandler(ElrivioGridView view) : base(view) { }

        /// <summary>
        /// The cast gives null for any other view type, so this handler expects an ElrivioGridView,
        /// which is what the registrator passes in.
        /// </summary>
        public new ElrivioGridView View => base.View as ElrivioGridView;

        protected override bool OnMouseDown(MouseEventArgs ev)
        {
            // The base result is returned unchanged, so the view's press handling does not change
            // whether the event counts as handled.
            var result = base.OnMouseDown(ev);
            View.DoFilterPannelPressed(ev.Location);

            return result;
        }

        protected override bool OnMouseMove(MouseEventArgs ev)
        {
            View.UpdateButtonState(ObjectState.Hot, ev.Location);
            return base.OnMouseMove(ev);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // The pointer has left the control, so no location applies; every button goes back to
            // Normal.
            View.UpdateButtonState(ObjectState.Normal, Point.Empty);
            base.OnMouseLeave(e);
        }

        protected override bool OnMouseUp(MouseEventArgs ev)
        {
            View.UpdateButtonState(ObjectState.Normal, ev.Location);
            return base.OnMouseUp(ev);
        }
    }
}
