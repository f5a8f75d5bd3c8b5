/*
 * Restyles XAF's logon popup each time a frame's template becomes a LogonPopupForm. It hides the
 * icon, puts the application name in the caption texts, enlarges the fonts and raises the window
 * above others. The TemplateChanged subscription is added on activation and removed on
 * deactivation. The window is raised once when the template is set and again after it is first
 * shown.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win.Templates;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;
using VELTETOR.Enterprise.Xaf.Controllers;
using System.Windows.Forms;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
    /// <summary>
    /// A window controller that manages the login window
    /// </summary>
    public class LogonWindowController : ElrivioWindowController
    {
        public LogonWindowController()
        {
            // Any window type is targeted so the controller also runs in the logon popup's frame.
            TargetWindowType = DevExpress.ExpressApp.WindowType.Any;
        }

        /// <summary>
        /// Set on the first TextChanged and never reset, so only that first text change is
        /// overwritten; this also stops the assignment in the handler from re-entering it.
        /// </summary>
        private bool TextChangedSemaphore { get; set; } = false;

        protected override void OnActivated()
        {
            base.OnActivated();
            Frame.TemplateChanged += Frame_TemplateChanged;
        }

        protected override void OnDeactivated()
        {
            Frame.TemplateChanged -= Frame_TemplateChanged;
            base.OnDeactivated();
        }

        private void Frame_TemplateChanged(object sender, System.EventArgs e)
        {
            if (Frame.Template is LogonPopupForm logonWindow)
            {
                logonWindow.Shown += LogonWindow_Shown;
                logonWindow.IconOptions.ShowIcon = false;
                logonWindow.HtmlText = Application.ApplicationName;
                logonWindow.Text = Application.ApplicationName;
                logonWindow.SetCaption(Application.ApplicationName);
                logonWindow.TextChanged += LogonForm_TextChanged;
                logonWindow.Appearance.FontSizeDelta = 2;
                LogonWindowToTop(logonWindow);

                // Schriftgrad des Anmelden-Buttons erhöhen
                if (logonWindow.AcceptButton is SimpleButton acceptButton)
                {
                    acceptButton.Appearance.FontSizeDelta = 3;
                }
            }
        }

        private void LogonForm_TextChanged(object sender, System.EventArgs e)
        {
            if (!TextChangedSemaphore)
            {
                TextChangedSemaphore = true;
                (sender as LogonPopupForm).Text = Application.ApplicationName;
            }
        }

        private void LogonWindow_Shown(object sender, System.EventArgs e)
        {
            var logonWindow = sender as Form;
            // The handler unsubscribes itself, so the window is raised only on its first Shown
            // event.
            logonWindow.Shown -= LogonWindow_Shown;
            LogonWindowToTop(logonWindow);
        }

        private void LogonWindowToTop(Form logonWindow)
        {
            if (logonWindow != null)
            {
                // Setting TopMost and clearing it again brings the window to the front without
                // leaving it permanently on top.
                logonWindow.TopMost = true;
                logonWindow.TopMost = false;
                logonWindow.Focus();
                logonWindow.Activate();
            }
        }
    }
}
