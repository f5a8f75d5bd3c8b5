// Stands in for DevExpress.ExpressApp.Win.Templates.ActionContainers.ButtonsContainer, written from this project's
// callers: the panel of a template that holds an action container's buttons; 027 follows the buttons added to it.
using System.Windows.Forms;

namespace DevExpress.ExpressApp.Win.Templates.ActionContainers
{
    public class ButtonsContainer : FlowLayoutPanel
    {
    }
}
