// Stands in for DevExpress.XtraEditors.Events (the context-menu event arguments of the diagram and editors), written
// from this project's callers.
using System;
using System.Drawing;

namespace DevExpress.XtraEditors.Events
{
    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(DevExpress.Utils.Menu.DXPopupMenu menu, Point point) { Menu = menu; Point = point; }
        public DevExpress.Utils.Menu.DXPopupMenu Menu { get; }
        public Point Point { get; }
        public bool Allow { get; set; } = true;
        public DevExpress.Utils.Menu.DXPopupMenu PopupMenu => Menu;
        /// <summary>Whether the menu is not to be shown (the opposite of Allow).</summary>
        public bool Cancel { get => !Allow; set => Allow = !value; }
    }
}
