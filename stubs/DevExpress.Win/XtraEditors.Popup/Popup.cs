// Stands in for DevExpress.XtraEditors.Popup (the drop-down windows of popup editors), written from this project's
// callers.
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Popup
{
    public class PopupBaseForm : Form { }
    public class PopupLookUpEditForm : PopupBaseForm { }
    public class PopupSearchLookUpEditForm : PopupBaseForm { }

}

namespace DevExpress.XtraGrid.Editors
{
    /// <summary>The search panel and grid inside the search lookup's drop-down.</summary>
    public class SearchEditLookUpPopup : System.Windows.Forms.UserControl
    {
        public DevExpress.XtraEditors.TextEdit FindTextBox { get; } = new DevExpress.XtraEditors.TextEdit();
    }
}
