/*
 * Supports editing XafActionAccessRule objects. When the rules are shown as a nested list under a
 * master object, each new rule created through the new-object controller is linked to the master
 * XafAction, gets its target type from that action and has its Actions string rebuilt. Each commit
 * of the view's object space asks the Windows application to reload its action rules from that
 * object space.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.UI;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Logic;

public class XafActionAccessRuleViewLogic : ElrivioWinViewLogic {
        private ElrivioWinNewObjectViewController _nestedWinNewObjectController;
        private PropertyCollectionSource _propertyCollectionSource;

        public XafActionAccessRuleViewLogic() {
            TargetObjectType = typeof(XafActionAccessRule);
        }

        protected override void OnActivated() {
            base.OnActivated();

            if (IsListView(out ListView listView)) {
                // A PropertyCollectionSource means the list is a nested collection of a master
                // object. The source is kept so the master can be read when a rule is created.
                if (listView.CollectionSource is PropertyCollectionSource propertyCollectionSource) {
                    _propertyCollectionSource = propertyCollectionSource;
                    _nestedWinNewObjectController = Frame.GetController<ElrivioWinNewObjectViewController>();
                    _nestedWinNewObjectController.ObjectCreated += NestedWinNewObjectController_ObjectCreated;
                }
            }

            if (ObjectSpace != null) {
                ObjectSpace.Committed += ObjectSpace_Committed;
            }
        }

        protected override void OnDeactivated() {
            if (ObjectSpace != null) {
                ObjectSpace.Committed -= ObjectSpace_Committed;
            }
            if (_nestedWinNewObjectController != null) {
                _nestedWinNewObjectController.ObjectCreated -= NestedWinNewObjectController_ObjectCreated;
            }
            base.OnDeactivated();
        }

        /// <summary>
        /// Rules are reloaded only when the application is a BaseWinApplication and the committing
        /// space is an IElrivioObjectSpace; otherwise the commit is ignored here.
        /// </summary>
        private void ObjectSpace_Committed(object sender, EventArgs e) {
            if (Application is BaseWinApplication baseWinApplication) {
                if (sender is IElrivioObjectSpace elrivioObjectSpace) {
                    baseWinApplication.ReloadActionRules(elrivioObjectSpace);
                }
            }
        }

        XafAction TryGetXafActionMasterObject() {
            // Returns null when the list is not nested or its master is not an XafAction.
            return (_propertyCollectionSource?.MasterObject) as XafAction;
        }

        void NestedWinNewObjectController_ObjectCreated(object sender, ObjectCreatedEventArgs e) {
            if (e.CreatedObject is XafActionAccessRule rule) {
                if (TryGetXafActionMasterObject() is XafAction xafAction) {
                    rule.ActionsCollection.Add(xafAction);
                    // The target type is derived only when the master action is the rule's only
                    // action, so a rule that already had other actions keeps its target type.
                    if (rule.ActionsCollection.Count == 1 && xafAction.OriginalAction != null) {
                        rule.TargetObjectType = FindObjectBusinessModelType(xafAction);
                    }
                    // The stored string is rebuilt from the ActionId of every action in the
                    // collection, not just the new one.
                    rule.Actions = ObjectInStringCollection.ToStorageValue(rule.ActionsCollection.Select(x => x.ActionId));
                }
            }
        }

        public static BusinessModelType FindObjectBusinessModelType(XafAction xafAction) {
            Type type = xafAction.OriginalAction.TargetObjectType;
            // When the action itself has no target type, the view controller that owns it supplies
            // one. If neither gives a type, null is passed on.
            if (type == null) {
                if (xafAction.OriginalAction.Controller is ViewController viewController) {
                    type = viewController.TargetObjectType;
                }
            }
            return BusinessModelType.Get(type, false);
        }
}
