// Stands in for DevExpress.Utils.Win (the popup-owner contract of popup editors), written from this project's callers.
using System.Windows.Forms;

namespace DevExpress.Utils.Win
{
    public interface IPopupControl
    {
        Form PopupWindow { get; }
    }
}
