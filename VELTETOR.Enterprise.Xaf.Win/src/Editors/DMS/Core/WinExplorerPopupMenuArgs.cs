/*
 * Event data giving PopupMenuShowing subscribers the view's shared DXPopupMenu, which they fill
 * before it is shown.
 */
using DevExpress.Utils.Menu;
using System;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.DMS.Core
{
    public class WinExplorerPopupMenuArgs : EventArgs
    {
        public DXPopupMenu PopupMenu { get; }

        public WinExplorerPopupMenuArgs(DXPopupMenu popupMenu)
        {
            PopupMenu = popupMenu;
        }
    }
}
