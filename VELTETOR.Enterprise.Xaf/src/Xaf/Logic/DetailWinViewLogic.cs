using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.Xaf.Localization;

namespace VELTETOR.Enterprise.Xaf.Logic
{
    /// <summary>
    /// Logika pro Modal window detail pohledy. Prejmenuje Caption Modal window view v zavislosti na tom jestli se jedna o novy nebo upraveny objekt
    /// </summary>
    public class DetailWinViewLogic : ElrivioViewLogic
    {
        private WindowTemplateController controller;

        public DetailWinViewLogic()
        {
            ViewType = ViewType.DetailView;
        }

        /// <summary>
        /// Subscribes only when the view opens on a new object; for existing objects the caption is
        /// left to the defaults.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            if (View.ObjectSpace.IsNewObject(View.CurrentObject))
            {
                controller = Frame.GetController<WindowTemplateController>();
                if (controller != null)
                {
                    controller.CustomizeWindowCaption += Controller_CustomizeWindowCaption;
                    // After the first commit the object is no longer new, so the caption is
                    // recalculated and the suffix is taken off.
                    ObjectSpace.Committed += ObjectSpace_Committed;
                }
            }
        }
        private void ObjectSpace_Committed(object sender, EventArgs e)
        {
            // Non-null here, because this handler is only attached once the controller was found.
            controller.UpdateWindowCaption();
        }

        // Pokud jde o novy objekt, naplni se nazev Detailovaho view novym textem
        private void Controller_CustomizeWindowCaption(object sender, CustomizeWindowCaptionEventArgs e)
        {
            var newText = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_DetailViewCaptionCustomizationViewController_CaptionSuffix_New;
            // The EndsWith check stops the suffix from being appended again each time the caption
            // is recalculated.
            if (View.ObjectSpace.IsNewObject(View.CurrentObject) && !e.WindowCaption.Text.EndsWith(newText))
            {
                var caption = View.Model.Caption + newText;
                e.WindowCaption.Text = caption;
            }
            // V pripade, ze dojde ke ztrate focusu v modal view, trosku se z nej ulovi nastaveni, proto se znovu ujistime o hodnote
            else if (e.WindowCaption.Text.EndsWith(newText))
            {
                var caption = View.Model.Caption.Replace(newText, string.Empty);
                e.WindowCaption.Text = caption;
            }
        }
        protected override void OnDeactivated()
        {
            // Removing a handler that was never added does nothing, so this needs no new-object
            // check.
            ObjectSpace.Committed -= ObjectSpace_Committed;
            if (controller != null)
            {
                controller.CustomizeWindowCaption -= Controller_CustomizeWindowCaption;
            }
            base.OnDeactivated();
        }
    }
}
