// Stands in for DevExpress.XtraGrid.Views.Base.FocusedRowObjectChangedEventArgs, written from this project's callers:
// the row handle and the object of the row that got the focus.
namespace DevExpress.XtraGrid.Views.Base
{
    public class FocusedRowObjectChangedEventArgs : System.EventArgs
    {
        public FocusedRowObjectChangedEventArgs(int focusedRowHandle, object row)
        {
            FocusedRowHandle = focusedRowHandle;
            Row = row;
        }

        public int FocusedRowHandle { get; }
        public object Row { get; }
    }
}
