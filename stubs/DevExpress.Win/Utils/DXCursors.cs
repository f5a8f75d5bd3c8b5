// Stands in for DevExpress.Utils.Controls.DXCursors, written from this project's callers: the cursors the controls
// show; the hand is the system's.
using System.Windows.Forms;

namespace DevExpress.Utils.Controls
{
    public static class DXCursors
    {
        public static Cursor Hand => Cursors.Hand;
    }
}
