/*
 * After the controls of the NewDataSetDialog detail view are created, switches the filter editor
 * behind the CriteriaVisual item to text mode. The criteria are then shown and edited as text
 * rather than as a visual tree.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraEditors;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Logic;

namespace VELTETOR.Enterprise.Xaf.Win.Logic
{
    public class NewDataSetDialogViewLogic : ElrivioWinViewLogic
    {
        public NewDataSetDialogViewLogic()
        {
            TargetObjectType = typeof(NewDataSetDialog);
            ViewType = ViewType.DetailView;
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
            if(IsDetailView(out DetailView detailView))
            {
                // The pattern match skips a missing item or one using another editor. Control is
                // only available once the controls exist, hence this override.
                if(detailView.FindItem("CriteriaVisual") is AdvancedCriteriaPropertyEditor advCriteriaPropEditor)
                {
                    advCriteriaPropEditor.Control.ViewMode = FilterEditorViewMode.Text;
                }
            }
        }
    }
}
