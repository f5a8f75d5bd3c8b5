/*
 * Changes the grid of XafAction list views after their controls exist. For the view with ID
 * XafAction_LookupListView it enables the find panel and keeps it always shown, so the lookup list
 * can be searched by text.
 */
using DevExpress.ExpressApp;
using DevExpress.XtraGrid.Views.Base;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Win.Editors;

namespace VELTETOR.Enterprise.Xaf.Win.Logic;

public class XafActionWinViewLogic : ElrivioWinViewLogic {
        public XafActionWinViewLogic() {
            TargetObjectType = typeof(XafAction);
            ViewType = ViewType.ListView;
        }

        protected override void OnViewControlsCreated() {
            base.OnViewControlsCreated();

            if (IsGridListEditor(out IGridListWrapper gridListEditor) && gridListEditor.GridView != null) {
                if (View.Id == "XafAction_LookupListView") {
                    gridListEditor.GridView.OptionsFind.AllowFindPanel = true;
                    gridListEditor.GridView.OptionsFind.AlwaysVisible = true;
                }
            }
        }
    }
