/*
 * Mouse handler for the DMS explorer view that, after the default mouse-up handling, opens the
 * view's context menu on a right-click over an item or over empty space.
 */
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.WinExplorer.Handler;
using DevExpress.XtraGrid.Views.WinExplorer.ViewInfo;
using System.Windows.Forms;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core
{
    public class ElrivioWinExplorerViewHandler : WinExplorerViewHandler
    {
        private readonly DmsWinExplorerView _explorerView;

        public ElrivioWinExplorerViewHandler(BaseView view) : base(view)
        {
            // The cast throws if any other view type is passed; DmsWinExplorerView.CreateHandler
            // passes the view itself.
            _explorerView = (DmsWinExplorerView)view;
        }

        protected override bool OnMouseUp(MouseEventArgs ev)
        {
            bool handled = base.OnMouseUp(ev);

            if (ev.Button == MouseButtons.Right)
            {
                WinExplorerViewHitInfo hitInfo = WinExplorerView.CalcHitInfo(ev.Location);

                if (hitInfo.InItem || hitInfo.HitTest == WinExplorerViewHitTest.None)
                {
                    _explorerView.ShowPopupMenu(ev.Location);
                }
            }

            return handled;
        }
    }
}
