/*
 * In StoredFunction detail views, shows a warning before each commit and cancels the commit when
 * StoredFunction.ShowWarningOnSaving returns false, then tells the user the changes were not
 * saved.
 */
using DevExpress.ExpressApp;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xaf.Win.Logic;
using VELTETOR.Enterprise.Xaf.Win.Templates;
using System.ComponentModel;
using XAF.Module.Win.Localization;

namespace XAF.Module.Win.Logic
{
    public class StoredFunctionViewLogic : ElrivioWinViewLogic
    {
        public StoredFunctionViewLogic()
        {
            TargetObjectType = typeof(StoredFunction);
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            if (IsDetailView())
            {
                // The handler is attached only in detail views, and the deactivation check mirrors
                // this condition.
                ObjectSpace!.Committing += ObjectSpace_Committing;
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            if (IsDetailView() && ObjectSpace != null)
            {
                ObjectSpace.Committing -= ObjectSpace_Committing;
            }
        }

        private void ObjectSpace_Committing(object? sender, CancelEventArgs e)
        {
            // Only a false result cancels the commit; setting e.Cancel stops the save, and the
            // info message follows.
            if (StoredFunction.ShowWarningOnSaving(Application!, View!.CurrentObject as StoredFunction) == false)
            {
                e.Cancel = true;
                Application!.ShowInfo(LocalizationResource.ChangesAreNotSaved);
            }
        }
    }
}
