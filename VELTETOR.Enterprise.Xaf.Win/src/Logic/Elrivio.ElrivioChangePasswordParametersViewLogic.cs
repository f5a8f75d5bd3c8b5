/*
 * Restricts itself to detail views of ElrivioChangePasswordParameters and, once the view's
 * controls exist, pulls the hosting window forward by focusing it and bringing it to the front.
 */
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using System.Windows.Forms;
using DevExpress.ExpressApp.Win;
using Form = System.Windows.Forms.Form;
using DevExpress.XtraBars;
using System.Diagnostics;
using Process = System.Diagnostics.Process;

namespace VELTETOR.Enterprise.Xaf.Win.Logic;

    /// <summary>
    /// Applies only to detail views of ElrivioChangePasswordParameters.
    /// </summary>
    public class ElrivioChangePasswordParametersViewLogic : ElrivioWinViewLogic{

        public ElrivioChangePasswordParametersViewLogic() {
            TargetObjectType = typeof(BusinessModelling.DomainComponents.ElrivioChangePasswordParameters);
            ViewType = ViewType.DetailView;
        }
        protected override void OnViewControlsCreated() {
            base.OnViewControlsCreated();
            // A null Frame, or a template that is not a Windows Forms form, skips the focus step
            // and leaves the window where it is.
            if(Frame?.Template is Form form) {
                form.Focus();
                form.BringToFront();
            }
        }
    }
