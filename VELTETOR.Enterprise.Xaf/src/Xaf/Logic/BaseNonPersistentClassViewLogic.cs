/*
 * For views of non-persistent objects, empties the item list of a list view bound to a property
 * collection whenever the object space reloads. Activation subscribes to the reload event only for
 * list views, and deactivation removes that handler. The two public toggles flip one flag that the
 * handler checks on every reload.
 */
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Controllers;
using System;

namespace VELTETOR.Enterprise.Xaf.Logic
{
    public class BaseNonPersistentClassViewLogic : ElrivioViewLogic
    {
        /// <summary>
        /// Starts as true, so clearing happens on every reload until
        /// DisableNonPersistentObjectClearInPropertyCollection is called.
        /// </summary>
        private bool ClearNonPersistentObjects { get; set; } = true;

        public BaseNonPersistentClassViewLogic()
        {
            TargetObjectType = typeof(IElrivioNonPersistentObject);
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            if (IsListView())
            {
                ObjectSpace.Reloading += ObjectSpaceOnReloading;
            }
        }

        protected override void OnDeactivated()
        {
            // ObjectSpace is read through the general controller and may be null at deactivation,
            // so the handler is removed only when an object space exists.
            if (IsListView() && ObjectSpace != null)
            {
                ObjectSpace.Reloading -= ObjectSpaceOnReloading;
            }
            base.OnDeactivated();
        }

        /// <summary>
        /// Disables clearing of non persistent objects in property collection of non persistent objects in their editors.
        /// </summary>
        public void DisableNonPersistentObjectClearInPropertyCollection()
        {
            ClearNonPersistentObjects = false;
        }

        /// <summary>
        /// Enables clearing of non persistent objects in property collection of non persistent objects in their editors.
        /// </summary>
        public void EnableNonPersistentObjectClearInPropertyCollection()
        {
            ClearNonPersistentObjects = true;
        }

        private void ObjectSpaceOnReloading(object sender, EventArgs e)
        {
            if (ClearNonPersistentObjects && IsListView(out ListView view))
            {
                // Only property collections are cleared; a list view over any other collection
                // source keeps its items across the reload.
                if (view.CollectionSource is PropertyCollectionSource propertyCollectionSource)
                {
                    var list = view.CollectionSource.List;
                    if (list != null && list.Count > 0)
                    {
                        propertyCollectionSource.List.Clear();
                    }
                }
            }
        }
    }
}
