/*
 * For the DetailView of ElrivioLogonParameters, rewrites the window caption. The handler hooked to
 * the frame's WindowTemplateController clears the caption's first part and appends a space and the
 * application name to the second part. It is attached in OnActivated and detached in
 * OnDeactivated, in both cases only when the controller was found.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;

namespace VELTETOR.Enterprise.Xaf.Logic
{
    public class CustomizeLoginFormViewLogic : ElrivioViewLogic
    {

        private WindowTemplateController windowTemplateController;

        public CustomizeLoginFormViewLogic()
        {
            TargetObjectType = typeof(ElrivioLogonParameters);
            ViewType = ViewType.DetailView;
        }
        protected override void OnActivated()
        {
            base.OnActivated();
            // The controller is kept in a field so that OnDeactivated unsubscribes from the same
            // instance it subscribed to.
            windowTemplateController = Frame.GetController<WindowTemplateController>();
            if (windowTemplateController != null)
            {
                windowTemplateController.CustomizeWindowCaption += WindowTemplateController_CustomizeWindowCaption;
            }
        }
        private void WindowTemplateController_CustomizeWindowCaption(object sender, CustomizeWindowCaptionEventArgs e)
        {
            e.WindowCaption.FirstPart = null;
            e.WindowCaption.SecondPart += string.Format(" {0}", Application.ApplicationName);
        }
        protected override void OnDeactivated()
        {
            if (windowTemplateController != null)
            {
                windowTemplateController.CustomizeWindowCaption -= WindowTemplateController_CustomizeWindowCaption;
            }
            base.OnDeactivated();
        }
    }
}
