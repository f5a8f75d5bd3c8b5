// Stands in for DevExpress.XtraEditors.Popup (the drop-down windows of popup editors), written from this project's
// callers.
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Popup
{
    public class PopupBaseForm : Form { }
    public class PopupLookUpEditForm : PopupBaseForm { }
    public class PopupSearchLookUpEditForm : PopupBaseForm { }
    public class SearchEditLookUpPopup : UserControl { }
}
