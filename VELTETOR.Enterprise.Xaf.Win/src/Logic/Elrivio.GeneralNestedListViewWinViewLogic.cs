/*
 * Sets toolbar visibility for list views shown nested inside another view. After the view's
 * controls are created, it reads a hide-toolbar setting from the application model. It tries the
 * nested view item's entry in the parent detail view first, then the list view's own model, then
 * the model class. When one of these gives a value, the matching bar and any actions toolbar the
 * template exposes are shown or hidden together; when none does, the toolbar is left as it was.
 */
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ToolBarSettings;
using DevExpress.ExpressApp.Win.Controls;
using IBarManagerHolder = DevExpress.ExpressApp.Win.Controls.IBarManagerHolder;
using DevExpress.XtraBars;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Win.Templates;

namespace VELTETOR.Enterprise.Xaf.Win.Logic;

    public class GeneralNestedListViewWinViewLogic : ElrivioWinViewLogic {

        public GeneralNestedListViewWinViewLogic() {
            ViewType = DevExpress.ExpressApp.ViewType.ListView;
            TargetViewNesting = Nesting.Nested;
        }
        protected override void OnActivated() {
            base.OnActivated();
        }
        protected override void OnViewControlsCreated() {
            base.OnViewControlsCreated();
            // Uses the frame's template, whose bar manager holds the toolbars that get shown or
            // hidden.
            SetToolbarVisibilityByModel(Frame.Template);
        }
        protected override void OnDeactivated() {
            base.OnDeactivated();
        }
        private void SetToolbarVisibilityByModel(IFrameTemplate frameTemplate) {
            var View = (ListView)base.View;
            bool? isHidden = null;
            var barContainer = frameTemplate as IBarManagerHolder;
            // Nothing happens unless the template owns a bar manager, the frame is nested and its
            // view item belongs to a detail view.
            if(barContainer?.BarManager != null) {
                if(this.Frame is NestedFrame nestedFrame) {
                    if(nestedFrame.ViewItem?.View is DetailView detailView) {
                        // Looks up the model item whose id equals the nested view item's id, so the
                        // item-level setting is read from that entry.
                        var modelItem = detailView.Model.Items[nestedFrame.ViewItem.Id];
                        if(modelItem != null) {
                            if(modelItem is IModelViewHideViewItemToolBar modelToolBar) {
                                isHidden = modelToolBar.HideToolBar;
                            }
                        }
                        // Each fallback runs only while no earlier source has given a value, so
                        // the item setting overrides the view setting, which overrides the class
                        // setting.
                        if(!isHidden.HasValue) {
                            if(View.Model is IModelViewHideViewToolBar model) {
                                isHidden = model.HideToolBar;
                            }
                        }
                        if(!isHidden.HasValue) {
                            if(View.Model.ModelClass is IModelClassHideViewToolBar) {
                                var modelClass = (IModelClassHideViewToolBar)View.Model.ModelClass;
                                isHidden = modelClass.HideToolBar;
                            }
                        }
                        if(isHidden.HasValue) {
                            SetToolbarVisibility(barContainer, isHidden.Value);
                        }
                    }
                }
            }
        }

		private void SetToolbarVisibility(IBarManagerHolder template, bool isHidden) {
			foreach(Bar bar in template.BarManager.Bars) {
				// Only the first bar with either name is changed, because the loop stops there;
				// with both present, whichever comes first in Bars is the one toggled.
				if(bar.BarName == "ListView Toolbar" || bar.BarName == "Main Toolbar") {
					bar.Visible = !isHidden;
					break;
				}
			}
			// Templates that also manage an actions toolbar get the same visibility, keeping it in
			// step with the bar.
			if(template is ISupportActionsToolbarVisibility supportActionsToolbarVisibility)
				supportActionsToolbarVisibility.SetVisible(!isHidden);
		}
    }
