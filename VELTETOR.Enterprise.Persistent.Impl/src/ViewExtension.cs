namespace VELTETOR.Enterprise
{
    using DevExpress.ExpressApp;
    using DevExpress.ExpressApp.Actions;
    using DevExpress.ExpressApp.Model;
    using DevExpress.ExpressApp.SystemModule;
    using DevExpress.ExpressApp.Utils;
    using DevExpress.ExpressApp.Xpo;
    using DevExpress.Xpo;
    using VELTETOR.Enterprise.Xpo;
		using VELTETOR.Enterprise.Persistent.Impl.Localization;
    using System;
    using System.Collections;
    using System.Linq;
    using System.Collections.Generic;
    using DevExpress.ExpressApp.Security;
		using VELTETOR.Utils;
    using VELTETOR.Enterprise.BusinessModelling;
    using VELTETOR.Enterprise.BusinessModelling.Attributes;
    using VELTETOR.Enterprise.Utils;
    using DevExpress.Data.Filtering;
    using DevExpress.ExpressApp.Editors;
    using DevExpress.ExpressApp.DC;
    using System.Reflection;
    
    public static class ViewExtension {
        private static Type[] InvisibleLookupTypes = new Type[] { typeof(PermissionPolicyUser), typeof(PermissionPolicyRole), typeof(BaseReport) };

        /// <summary>
        /// Gets the selected objects.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <returns>List of already selected objects from the view.</returns>
        public static List<Object> GetSelectedObjects(this View view){
            return view.GetSelectedObjects(true);
        }
        /// <summary>
        /// Gets the selected objects.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="throwExceptionIfObjectByDataViewRecordCantBeFound">If set to <c>true</c> [throw exception if object by data view record cant be found].</param>
        /// <returns></returns>
        public static List<Object> GetSelectedObjects(this View view, bool throwExceptionIfObjectByDataViewRecordCantBeFound){
            return view.SelectedObjects.EnsureBusinessObjects(view.ObjectSpace, throwExceptionIfObjectByDataViewRecordCantBeFound);
        }
        /// <summary>
        /// Gets the currently selected object.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <returns></returns>
        public static Object GetCurrentObject(this View view){
            return view.GetCurrentObject(true);
        }
        /// <summary>
        /// Gets the currently selected object.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="throwExceptionIfObjectByDataViewRecordCantBeFound">If set to <c>true</c> [throw exception if object by data view record cant be found].</param>
        /// <returns></returns>
        public static Object GetCurrentObject(this View view, bool throwExceptionIfObjectByDataViewRecordCantBeFound){
            return view.EnsureBusinessObject(view.CurrentObject, throwExceptionIfObjectByDataViewRecordCantBeFound);
        }
        /// <summary>
        /// Returns business object when object is DataViewRecord (because DataViewRecord is not business object)
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Object EnsureBusinessObject(this View view, Object obj){
            return view.EnsureBusinessObject(obj, true);
        }
        /// <summary>
        /// Returns business object when object is DataViewRecord (because DataViewRecord is not business object)
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="obj">The object.</param>
        /// <param name="throwExceptionIfObjectByDataViewRecordCantBeFound">If set to <c>true</c> throw exception if object by data view record cant be found.</param>
        /// <returns></returns>
        public static Object EnsureBusinessObject(this View view, Object obj, bool throwExceptionIfObjectByDataViewRecordCantBeFound = true){
            return view.ObjectSpace.EnsureBusinessObject(obj, throwExceptionIfObjectByDataViewRecordCantBeFound);
        }
        /// <summary>
        /// Generic method for ensuring the BO instance.
        /// It checks if the passed <paramref name="obj"/> are DataViewRecord; if yes then BO, identified by it, will be retrieved.
        /// If the passed <paramref name="obj"/> is not DataViewRecord, then it is returned back.
        /// If passed <paramref name="obj"/> is XpoDataViewRecord (or ListDataViewRecord) and BO cannot be retrieved then exception is thrown.
        /// </summary>
        /// <param name="objectSpace"></param>
        /// <param name="obj">DataViewRecord or BO instance</param>
        /// <param name="throwExceptionIfObjectByDataViewRecordCantBeFound">If set to <c>true</c> throw exception if object by data view record cant be found.</param>
        /// <returns></returns>
        public static Object EnsureBusinessObject(this IObjectSpace objectSpace, Object obj, bool throwExceptionIfObjectByDataViewRecordCantBeFound = true){
					ElrivioArgumentException.ThrowIfNull(objectSpace, "objectSpace");
            object currentObject = obj;

            // Only data view records are resolved to business objects here; any other value, null
            // included, is returned as passed.
            if (obj is XpoDataViewRecord) {
                currentObject = objectSpace.GetObject(obj);

                // With throwing turned off, a record whose object cannot be found gives null, and
                // the list variants then leave it out.
                if (currentObject == null && throwExceptionIfObjectByDataViewRecordCantBeFound) {                                       
                  // The key goes into the message only when the type has a key member and the
                  // record holds that column; otherwise the message shows an empty key.
                  string keyMemberName = XpoCache.FindTypeInfo(((XpoDataViewRecord) obj).ObjectType).Source.KeyMember?.Name;
                  object key = keyMemberName != null && ((XpoDataViewRecord) obj).ContainsMember(keyMemberName)
                    ? ((XpoDataViewRecord) obj)[keyMemberName]
                    : null;
                    throw new InvalidOperationException($"Failed to found business object from DataView! Type: {((XpoDataViewRecord) obj).ObjectType}, Key: {key}");
                }
            } else if (obj is ObjectRecord) {
                currentObject = objectSpace.GetObject(obj);

                if (currentObject == null && throwExceptionIfObjectByDataViewRecordCantBeFound) {
                    throw new InvalidOperationException($"Failed to found business object from DataView! Type: {((ObjectRecord) obj).ObjectType}, Key: {((ObjectRecord) obj).ObjectKeyValue}");
                }
            }
            
            return currentObject;
        }
        /// <summary>
        /// Goes through the specified List and for each item tries to find its business object instance (in case the List is DataView result)
        /// </summary>
        /// <param name="objectSpace">The object space.</param>
        /// <param name="objects">The objects.</param>
        /// <param name="throwExceptionIfObjectByDataViewRecordCantBeFound">If set to <c>true</c> [throw exception if object by data view record cant be found].</param>
        /// <returns></returns>
        public static List<Object> EnsureBusinessObjects(this IObjectSpace objectSpace, IList objects, bool throwExceptionIfObjectByDataViewRecordCantBeFound = true){
					ElrivioArgumentException.ThrowIfNull(objectSpace, "objectSpace");
            List<Object> currentObjects = new List<Object>();

            // Null or empty input gives an empty list and never null; items that resolve to null
            // are dropped, so the result can be shorter than the input.
            if (objects != null && objects.Count > 0) {
                foreach (Object obj in objects) {
                    Object currentObject = objectSpace.EnsureBusinessObject(obj, throwExceptionIfObjectByDataViewRecordCantBeFound);

                    if (currentObject != null) {
                        currentObjects.Add(currentObject);
                    }
                }
            }

            return currentObjects;
        }
        /// <summary>
        /// Goes through the specified List and for each item tries to find its business object instance (in case the List is DataView result)
        /// </summary>
        /// <param name="objects"></param>
        /// <param name="objectSpace">The object space.</param>
        /// <param name="throwExceptionIfObjectByDataViewRecordCantBeFound">If set to <c>true</c> [throw exception if object by data view record cant be found].</param>
        /// <returns></returns>
        public static List<Object> EnsureBusinessObjects(this IList objects, IObjectSpace objectSpace, bool throwExceptionIfObjectByDataViewRecordCantBeFound = true) {
					ElrivioArgumentException.ThrowIfNull(objectSpace, "objectSpace");
            List<Object> currentObjects = new List<Object>();

            if (objects != null && objects.Count > 0) {
                foreach (Object obj in objects) {
                    Object currentObject = objectSpace.EnsureBusinessObject(obj, throwExceptionIfObjectByDataViewRecordCantBeFound);

                    if (currentObject != null) {
                        currentObjects.Add(currentObject);
                    }
                }
            }

            return currentObjects;
        }

        /// <summary>
        /// The master detail mode is enabled.
        /// </summary>
        public static Boolean IsMasterDetailModeEnabled(this ListView listView){
            // Null view or model returns false and does not throw.
            return listView != null && listView.Model != null && listView.Model.MasterDetailMode == MasterDetailMode.ListViewAndDetailView;
        }

        /// <summary>
        /// Is List view in DataView mode ?
        /// </summary>
        /// <param name="view">The view.</param>
        /// <returns></returns>
        public static Boolean IsInDataViewMode(this View view){
			return (view is ListView) && (((ListView) view).Model != null) && (((ListView) view).Model.DataAccessMode == CollectionSourceDataAccessMode.DataView);
		}

        /// <summary>
        /// Recreates the current view visually in a given frame
        /// </summary>
        /// <param name="frame">The frame.</param>
        public static void RecreateFrameView(this Frame frame) {
            frame.RecreateFrameView(frame.View.Id);
        }
        /// <summary>
        /// Determines whether the object is a ListView.
        /// </summary>
        public static Boolean IsListView(this View view) {
            return view is ListView;
        }
        /// <summary>
        /// Determines whether the object is a DetailView.
        /// </summary>
        public static Boolean IsDetailView(this View view) {
            return view is DetailView;
        }
        /// <summary>
        /// Determines whether the object is a DashboardView.
        /// </summary>
        public static Boolean IsDashboardView(this View view) {
            return view is DashboardView;
        }
        /// <summary>
        /// Finds the modeled property caption.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public static String FindModelPropertyCaption(this View view, String propertyName) {
            string caption = null;
            if (view.IsListView()) {
                // The caption is looked up by column property name in a list view and by item Id
                // in a detail view; other views, or no match, give null.
                caption = ((ListView) view).Model.Columns.FirstOrDefault(x => x.PropertyName == propertyName)?.Caption;
            } else if (view.IsDetailView()) {
                caption = ((DetailView) view).Model.Items.FirstOrDefault(x => x.Id == propertyName)?.Caption;
            }
            return caption;
        }
        /// <summary>
        /// Recreates the current view visually in a given frame
        /// </summary>
        /// <param name="frame">The frame.</param>
        /// <param name="rootViewId">The NEW view identifier</param>
        public static void RecreateFrameView(this Frame frame, String rootViewId) {
            DevExpress.ExpressApp.Utils.Guard.ArgumentNotNull(frame, "Frame");
            XafApplication application = frame.Application;

            // A nested list editor is rebuilt by the editor itself; the aggregated collection is
            // then set up again because the server criteria belong to the new nested list view.
            if (frame is NestedFrame && ((NestedFrame) frame).ViewItem is ListPropertyEditor) {
                ListPropertyEditor listPropertyEditor = (ListPropertyEditor) ((NestedFrame) frame).ViewItem;
                listPropertyEditor.RecreateView();
                listPropertyEditor.InitAggregatedCollection();
            } else {
                DevExpress.ExpressApp.Utils.Guard.ArgumentNotNull(frame.View, "Frame.View");
                View oldView = frame.View;
                View newView;

                // The old view is taken off root before the new view is created, and its IsRoot
                // value is handed to the new view before SetView.
                Boolean isRoot = oldView.IsRoot;
                oldView.IsRoot = false;

                if (oldView is DetailView) {
                    // The new detail view reuses the old object space and current object, so
                    // changes not yet saved are kept when the view is rebuilt.
                    newView = application.CreateDetailView(oldView.ObjectSpace, rootViewId, false, ((DetailView) oldView).CurrentObject);
                } else if (oldView is ListView) {
                    ListView oldListView = (ListView) oldView;

                    if (oldListView.CollectionSource is PropertyCollectionSource) {
                        PropertyCollectionSource cs = (PropertyCollectionSource) oldListView.CollectionSource;
                        // The new property collection source takes the master object, member and
                        // mode from the old one, so the nested list stays tied to the same master.
                        PropertyCollectionSource newCs = application.CreatePropertyCollectionSource(cs.ObjectSpace, cs.MasterObjectType, cs.MasterObject, cs.MemberInfo, rootViewId, cs.Mode);

                        newView = application.CreateListView(rootViewId, newCs, false);
                    } else {
                        newView = application.CreateListView(rootViewId, application.CreateCollectionSource(oldView.ObjectSpace, oldListView.ObjectTypeInfo.Type, rootViewId), false);
                    }
                } else if (oldView is DashboardView) {
                    newView = application.CreateDashboardView(oldView.ObjectSpace, rootViewId, false);
                } else {
                    // Views other than detail, list and dashboard views cannot be rebuilt here.
                    throw new NotImplementedException();
                }

                newView.IsRoot = isRoot;

                // If the old view owned the object space, ownership goes to the new view;
                // otherwise the reused object space would still point to the view being replaced.
                if (newView.ObjectSpace != null && newView.ObjectSpace.Owner == oldView) {
                    //Replace owner
                    newView.ObjectSpace.Owner = newView;
                }

                frame.SetView(newView);
            }
        }
        /// <summary>
        /// A missing argument, popup view or object space makes this do nothing; for a dialog
        /// controller, only a null controller throws.
        /// </summary>
        public static void CommitPopupWindowChanges(this PopupWindowShowActionExecuteEventArgs e) {
            if (e != null && e.PopupWindowView != null && e.PopupWindowView.ObjectSpace != null) {
                // Changes are committed including the parent object space, so edits in the dialog
                // also reach the outer view's data.
                e.PopupWindowView.ObjectSpace.CommitChangesIncludingParentObjectSpace();
            }
        }
        public static void CommitPopupWindowChanges(this DialogController dialogController) {
            if (dialogController == null) {
                throw new ArgumentNullException("dialogController", LocalizationResource.VELTETOR_ELRIVIO_ViewExtension_CommitPopupWindowChanges_NullException);
            }

            if (dialogController.Frame != null && dialogController.Frame.View != null && dialogController.Frame.View.ObjectSpace != null) {
                dialogController.Frame.View.ObjectSpace.CommitChangesIncludingParentObjectSpace();
            }
        }
        /// <summary>
        /// Guards the single object selected.
        /// </summary>
        /// <param name="view">The view.</param>
        public static void GuardSingleObjectSelected(this View view) {
            GuardSingleObjectSelected(view.SelectedObjects);
        }
        /// <summary>
        /// Guards the single object selected.
        /// </summary>
        /// <param name="eventArgs">The e.</param>
        public static void GuardSingleObjectSelected(this SimpleActionExecuteEventArgs eventArgs) {
            GuardSingleObjectSelected(eventArgs.SelectedObjects);
        }
        /// <summary>
        /// Guards the single object selected.
        /// </summary>
        /// <param name="selectedObjects">The collection.</param>
        private static void GuardSingleObjectSelected(IList selectedObjects) {
            // Exactly one selected object is required; none and more than one throw, and the
            // message gives the count in the second case.
            if (selectedObjects.Count < 1) {
                throw new InvalidOperationException(LocalizationResource.VELTETOR_ELRIVIO_ViewExtension_GuardSingleObjectSelected_SelectOne);

            } else if (selectedObjects.Count > 1) {
                throw new InvalidOperationException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_ViewExtension_GuardSingleObjectSelected_MoreSelected, selectedObjects.Count));
            }
        }
        /// <summary>
        /// Enables or Disables view controller from the specified frame
        /// </summary>
        /// <typeparam name="T">Type of viewController to activate</typeparam>
        /// <param name="frame">The frame.</param>
        /// <param name="isEnabled">if set to <c>true</c> [is enabled].</param>
        /// <param name="throwExceptionIfNotFound">if set to <c>true</c> [throw exception if not found].</param>
        public static void EnableDisableViewController<T>(this Frame frame, Boolean isEnabled, Boolean throwExceptionIfNotFound) where T : ViewController {
            T controller = frame.GetController<T>();

            if (controller != null) {
                // The controller's Name is used as the key of the Active item, so calling again
                // with the opposite value undoes this call without touching other deactivation
                // reasons.
                controller.Active.SetItemValue(controller.Name, isEnabled);
            } else if (throwExceptionIfNotFound) {
                throw new InvalidOperationException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_ViewExtension_EnableDisableViewController_NotFound, typeof(T).Name));
            }
        }
        /// <summary>
        /// Determine whether typeInfo should be visible in any lookup (LITE by default)
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <returns>Boolean, whether Type should be visible in any lookup (LITE by default)</returns>
        public static Boolean ShouldBeVisibleInEsentLookup(this ITypeInfo typeInfo) {
            // A null type info is never visible; otherwise only the user, role and report types
            // listed in InvisibleLookupTypes are hidden.
            return typeInfo != null && !ViewExtension.InvisibleLookupTypes.Contains(typeInfo.Type);
        }

        public static Object GetMasterObjectFromNestedListView(this ListView listView) {
            object result = null;

            if (listView.CollectionSource is PropertyCollectionSource) {
                result = ((PropertyCollectionSource) listView.CollectionSource).MasterObject;
            } else {
                // Only nested list views are backed by a PropertyCollectionSource; a root list
                // view has no master object and throws.
                throw new InvalidOperationException("listView.CollectionSource is not PropertyCollectionSource !");
            }

            return result;
        }

        public static Type GetMasterObjectTypeFromNestedListView(this ListView listView) {
            Type result = null;

            if (listView.CollectionSource is PropertyCollectionSource) {
                result = ((PropertyCollectionSource) listView.CollectionSource).MasterObjectType;
            } else {
                throw new InvalidOperationException("listView.CollectionSource is not PropertyCollectionSource !");
            }

            return result;
        }

        public static void GuardListView(this View view) {
          ElrivioArgumentException.ThrowIfNull(view, "view");

            if (!(view is ListView)) {
                throw new ArgumentException(string.Format(LocalizationResource.VELTETOR_ELRIVIO_ViewExtension_GuardListView_BadType, view.Id, view.GetType().FullName));
            }
        }

        [Obsolete("Use ElrivioArgumentException.ThrowIfNull or ElrivioInvalidOperationException.ThrowIfNull method!")]
        public static void Guard(this View view) {
            string exceptionMessage = LocalizationResource.VELTETOR_ELRIVIO_ViewExtension_Guard_NullException;
            
            view.Guard(exceptionMessage);
        }

        [Obsolete("Use ElrivioArgumentException.ThrowIfNull or ElrivioInvalidOperationException.ThrowIfNull method!")]
        public static void Guard(this View view, string exceptionMessage) {
            if (view == null) {
                throw new ArgumentNullException("view", exceptionMessage);
            }
        }

        public static void GuardEditor(this ListView listView) {
					ElrivioArgumentException.ThrowIfNull(listView, "listView");

            string exceptionMessage = string.Format(LocalizationResource.VELTETOR_ELRIVIO_ViewExtension_GuardEditor_ErrorMessage, listView.Id);
            listView.GuardEditor(exceptionMessage);
        }

        public static void GuardEditor(this ListView listView, string exceptionMessage) {
					ElrivioArgumentException.ThrowIfNull(listView, "listView");

            if (listView.Editor == null) {
                throw new ArgumentException(exceptionMessage, "Editor");
            }
        }

        #region Server Criteria
        /// <summary>
        /// Inits datasource for original DevExpress CollectionSource and for our XPServerCollectionSource.
        /// </summary>
        /// <param name="detailView">The detail view.</param>
        public static void InitAggregatedCollections(this DetailView detailView) {
            ElrivioArgumentException.ThrowIfNull(detailView, nameof(detailView));

            // The editors are copied into an array first, so the loop does not iterate the live
            // item collection while each editor sets itself up.
            var collectionEditors = detailView.GetItems<ListPropertyEditor>().ToArray();
            foreach (var listPropertyEditor in collectionEditors) {
                listPropertyEditor.InitAggregatedCollection();
            }
        }

        /// <summary>
        /// Inits datasource for original DevExpress CollectionSource and for our XPServerCollectionSource.
        /// </summary>
        /// <param name="listPropertyEditor">The list property editor.</param>
        public static void InitAggregatedCollection(this ListPropertyEditor listPropertyEditor) {
					ElrivioArgumentException.ThrowIfNull(listPropertyEditor, nameof(listPropertyEditor));

            ElrivioMemberInfo memberInfo = listPropertyEditor.MemberInfo?.ToElrivioMemberInfo(true);
            // Members without either server criteria attribute are skipped, so no handlers are
            // attached to them; unknown members throw during the conversion.
            if (memberInfo != null && (memberInfo.XPServerCollectionSourceCriteriaAttribute != null || memberInfo.XPServerCollectionSourceCriteriaPropertyAttribute != null)) {
                //Is(already)CreatedListView == false => collection not initialized, we need to wait for "ControlCreated" event (see below)
                if (listPropertyEditor.ListView != null) {
                    // The criteria are applied right away only when the nested list view already
                    // exists; otherwise the ControlCreated handler below does the same work once
                    // it is created.
                    SetServerCriteria(listPropertyEditor);
                    RegisterCollectionChanged(listPropertyEditor);
                }

                //Logic for lazy initialized collections ("Is(already)CreatedListView == false")
                EventHandler<EventArgs> controlCreated = (sender, e) => {
                    SetServerCriteria(listPropertyEditor);
                    RegisterCollectionChanged(listPropertyEditor);
                };

                //When the view is disposed, remove listener "ControlCreated"
                System.ComponentModel.CancelEventHandler viewDisposing = null;
                // The handler removes itself from Disposing and also detaches ControlCreated, so a
                // disposed view no longer keeps the editor's closures subscribed.
                viewDisposing = (sender, e) => {
                    if (listPropertyEditor != null) {
                        listPropertyEditor.ControlCreated -= controlCreated;
                    }

                    (sender as CompositeView).Disposing -= viewDisposing;
                };

                // Both handlers are subscribed whenever the member carries one of the criteria
                // attributes, even when the criteria were already applied above, so a rebuilt
                // nested view gets them again.
                listPropertyEditor.View.Disposing += viewDisposing;
                listPropertyEditor.ControlCreated += controlCreated;
            }
        }

        static void RegisterCollectionChanged(ListPropertyEditor listPropertyEditor) {
            // CriteriaApplying fires each time the collection source applies criteria, so the
            // server criteria are written again each time and are not lost.
            EventHandler criteriaApplying = (sender, e) => SetServerCriteria(listPropertyEditor);
            EventHandler disposed = null;
            // On Disposed the handler unsubscribes itself and the CriteriaApplying handler from
            // the same collection source, which is the event sender.
            disposed = (sender, e) => {
                (sender as CollectionSourceBase).CriteriaApplying -= criteriaApplying;
                (sender as CollectionSourceBase).Disposed -= disposed;
            };

            //handled by lazy initialized collection that "Is(already)CreatedListView == false"
            //"CriteriaApplying" is only used by instant feedback collections
            listPropertyEditor.ListView.CollectionSource.CriteriaApplying += criteriaApplying;

            //When XPServerCollectionSource is created, handle it's distroy also
            listPropertyEditor.ListView.CollectionSource.Disposed += disposed;
        }

        /// <summary>
        /// Sets the server criteria. Used when assigning PROPERTY like Lines inside Header detailview
        /// </summary>
        /// <param name="listPropertyEditor">The list property editor.</param>
        /// <exception cref="System.InvalidOperationException">
        /// </exception>
        private static void SetServerCriteria(ListPropertyEditor listPropertyEditor) {
            
            CollectionSourceBase collectionSource = listPropertyEditor?.ListView?.CollectionSource;
            //XAF create collectionSource even when it should not (hidden tabProperty), then collection == null
            Object collection = collectionSource?.Collection;
            object currentObject = listPropertyEditor.View?.EnsureBusinessObject(listPropertyEditor.View.CurrentObject);
            
            if (currentObject is IElrivioObject elrivioObject && elrivioObject.TypeInfo != null) {
                // Only server-side collections get these criteria; for any other collection kind
                // the method leaves the list view unchanged.
                if (collection is XPServerCollectionSource || collection is XpoDataView) {
                    //Instant feedback is on, all operations on this collection are handled by devexpress, not by us
                    listPropertyEditor.ListView.AllowDelete["XPServerCriteriaCollection"] = false;
                    listPropertyEditor.ListView.AllowLink["XPServerCriteriaCollection"] = false;
                    listPropertyEditor.ListView.AllowUnlink["XPServerCriteriaCollection"] = false;
                    listPropertyEditor.ListView.AllowNew["XPServerCriteriaCollection"] = false;
                    listPropertyEditor.ListView.AllowEdit["XPServerCriteriaCollection"] = false;

                    ElrivioMemberInfo memberInfo = listPropertyEditor.MemberInfo.ToElrivioMemberInfo(true);

                    String key = null;
                    CriteriaOperator criteria = null;
                 
                    // When a member has both attributes, the fixed criteria string wins and the
                    // criteria property is never read.
                    if (memberInfo.XPServerCollectionSourceCriteriaAttribute != null) {
                        String criteriaString = memberInfo.XPServerCollectionSourceCriteriaAttribute.Criteria;
                        if (elrivioObject is ElrivioBaseObject elrivioBaseObject) {
                            // The criteria string is composed with the master object only when it
                            // derives from ElrivioBaseObject; for any other IElrivioObject the string is
                            // parsed as written.
                            criteriaString = XPServerCollectionSourceCriteriaAttribute.ComposeCriteria(criteriaString, elrivioBaseObject);
                        }

                        // Parsing uses the master object's own session, so the elrivioObject must also
                        // implement IElrivioSessionProvider with a session that is an
                        // IElrivioDataAccessor, or the casts throw.
                        criteria = ((IElrivioDataAccessor) ((IElrivioSessionProvider) elrivioObject).ElrivioSession).ParseCriteria(criteriaString);
                        key = nameof(XPServerCollectionSourceCriteriaAttribute);
                    } else if (memberInfo.XPServerCollectionSourceCriteriaPropertyAttribute != null) {
                        String propertyName = memberInfo.XPServerCollectionSourceCriteriaPropertyAttribute.PropertyName;

                        // The property named by the attribute must exist on the master type and
                        // must return a non-null CriteriaOperator; each case that fails throws
                        // with the type and property name.
                        IMemberInfo propertyMemberInfo = elrivioObject.TypeInfo.FindMember(propertyName)
                             ?? throw new InvalidOperationException($"Property for {nameof(XPServerCollectionSourceCriteriaPropertyAttribute)} was not found. Type '{elrivioObject.TypeInfo.Type.FullName}' doesn't have property '{propertyName}'");
                        Object result = propertyMemberInfo.GetValue(currentObject) 
                                                    ?? throw new InvalidOperationException($"Property for {nameof(XPServerCollectionSourceCriteriaPropertyAttribute)} returned NULL. Type: '{elrivioObject.TypeInfo.Type.FullName}', property: '{propertyName}'");

                        CriteriaOperator returnedCriteria = result as CriteriaOperator;
                        if (returnedCriteria == null) {
                            throw new InvalidOperationException($"Property for {nameof(XPServerCollectionSourceCriteriaPropertyAttribute)} must return {nameof(CriteriaOperator)} object!. Type: '{elrivioObject.TypeInfo.Type.FullName}', property: '{propertyName}'");
                        }

                        // Each attribute kind has its own key in Criteria, so criteria under
                        // unrelated keys are kept as they are.
                        key = nameof(XPServerCollectionSourceCriteriaPropertyAttribute);
                        criteria = returnedCriteria;
                    }

                    if (criteria != null && key != null) {
                        CriteriaOperator currentCriteria;
                        // Reassigning the criteria entry is skipped when the new criteria prints
                        // the same as the stored one, because this runs again on every
                        // CriteriaApplying event and assigning the entry would make the collection
                        // source apply criteria again.
                        if (!collectionSource.Criteria.TryGetValue(key, out currentCriteria) || currentCriteria.ToString() != criteria.ToString()) {
                            collectionSource.Criteria[key] = criteria;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
