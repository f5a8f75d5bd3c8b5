/*
 * Keeps a process-wide, in-memory list of the stored dashboards and stored views visible to a
 * session's current user, so they can be listed without querying each time.
 * StoredObjectCacheManager loads rows through XPView projections filtered by favorite and
 * visibility criteria and adds them to the single shared StoredObjectCache. That cache holds all
 * records in a dictionary by Guid and derives per-type view arrays and a dashboard array from it
 * on first request. Add does not refresh the derived arrays, so a type must be cleared before it
 * is reloaded, which RecraeteCache does.
 */
using DevExpress.ExpressApp;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.Xaf.Code.StoredObjects {
    public class CachedStoredObject {
        public StoredObjectType Type { get; init; }
        public Guid Guid { get; init; }
        public string Caption { get; init; }
        public bool IsExcludedFromInheritedTypes { get; init; }
        public BusinessModelType TargetType { get; set; }
        public string IdOriginal { get; set; }
        public StoredViewType StoredViewType { get; set; }
        public bool DataSetCanBeAppliedAsFilter { get; set; }
        public int OrderIndex { get; init; }
    }
    public class StoredObjectCache {
        /// <summary>
        /// Source of truth keyed by Guid; adding a Guid again replaces the earlier record.
        /// </summary>
        System.Collections.Generic.Dictionary<Guid, CachedStoredObject> StoredObjects { get; } = new(40);
        /// <summary>
        /// Memoized results of GetStoredViews per requested type, cleared as a whole whenever views
        /// are cleared.
        /// </summary>
        Dictionary<RuntimeTypeHandle, CachedStoredObject[]> StoredViews { get; } = new(20);
        /// <summary>
        /// Null means not yet computed; GetStoredDashboards fills it on demand.
        /// </summary>
        CachedStoredObject[] StoredDashboards { get; set; }
        internal void Clear() {
            StoredObjects.Clear();
            StoredDashboards = null;
            StoredViews.Clear();
        }
        internal void Add(CachedStoredObject obj) {
            StoredObjects[obj.Guid] = obj;
        }
        internal void Remove(CachedStoredObject obj) {
            // Removing one record clears every cached record of the same type, not only this one,
            // so that type must be reloaded before it is listed again.
            if (StoredObjects.Remove(obj.Guid)) {
                ClearByType(obj.Type);
            }
        }

        public void ClearByType(StoredObjectType type) {
            // Copied to an array first because removing from the dictionary while enumerating its
            // values would throw.
            CachedStoredObject[] objs = StoredObjects.Values.Where(x => x.Type == type).ToArray();
            foreach (CachedStoredObject cachedStoredObject in objs) {
                StoredObjects.Remove(cachedStoredObject.Guid);
            }
            switch (type) {
                case StoredObjectType.View:
                    StoredViews.Clear(); break;
                case StoredObjectType.Dashboard:
                    StoredDashboards = null; break;
            }
        }
        internal CachedStoredObject[] GetStoredViews(Type objectType) {
            // Keyed by TypeHandle, so each exact type gets its own array; an empty result is
            // cached too and reused until views are cleared.
            if (!StoredViews.TryGetValue(objectType.TypeHandle, out CachedStoredObject[] xpos)) {
                xpos = Find(objectType, StoredObjectType.View).ToArray();
                StoredViews[objectType.TypeHandle] = xpos;
            }
            return xpos;
        }
        internal CachedStoredObject[] GetStoredDashboards() {
            // Computed once from the current records and reused until Clear or ClearByType sets it
            // back to null.
            return StoredDashboards ??= StoredObjects.Values.Where(x => x.Type == StoredObjectType.Dashboard).ToArray();
        }
        private IEnumerable<CachedStoredObject> Find(Type objectType, StoredObjectType storedType) {
            // A record matches its exact target type or, unless excluded from inherited types, any
            // subtype: a view on base type A with the flag false is returned for A and for a
            // derived B, with the flag true only for A. A record with a null target type matches
            // neither way.
            return StoredObjects.Values.Where(x =>
                x.Type == storedType && (
                x.TargetType?.SystemType == objectType ||
                !x.IsExcludedFromInheritedTypes && x.TargetType != null && x.TargetType.IsValid && x.TargetType.SystemType.IsAssignableFrom(objectType)));
        }
    }
    public static class StoredObjectCacheManager {
        public static StoredObjectCache Cache { get; } = new StoredObjectCache();
        public static void RecreateDashboardCache(IElrivioSession session) {
            try {
                // With no current user nothing is loaded and the dashboard part of the cache stays
                // empty.
                if (session.GetCurrentUserId().HasValue) {
                    var currentUserCriteria = ElrivioVisibilityHelper.ComposeCriteriaForCurrentUser(session);
                    var favCriteria = FavoriteObjectManager.CreateFavoriteCriteria(typeof(DashboardData), session);
                    var classInfo = session.GetClassInfo<DashboardData>();
                    using var view = new ElrivioXPView(session, classInfo);
                    view.AddProperty(nameof(DashboardData.Name));
                    view.AddProperty(nameof(DashboardData.Guid));
                    view.AddProperty(nameof(DashboardData.OrderIndex));
                    view.AddProperty(nameof(DashboardData.IdOriginal));
                    // Only dashboards passing both the favorite criteria and the current user's
                    // visibility criteria are read.
                    view.Criteria = DevExpress.Data.Filtering.CriteriaOperator.And(favCriteria,currentUserCriteria);
                    foreach (var row in view) {
                        var dtGuid = row[nameof(DashboardData.Guid)];
                        // Rows whose Guid column does not hold a Guid are skipped.
                        if (dtGuid is Guid guId) {
                            // nameof yields only the member name, so the BaseReport names read the
                            // same Name and OrderIndex columns added above; a null OrderIndex
                            // becomes 0.
                            var obj = new CachedStoredObject {
                                Caption = (string)row[nameof(BaseReport.Name)],
                                OrderIndex = (int?)row[nameof(BaseReport.OrderIndex)] ?? 0,
                                Guid = guId,
                                Type = StoredObjectType.Dashboard,
                                IdOriginal = (string)row[nameof(DashboardData.IdOriginal)],
                            };
                            Cache.Add(obj);
                        }
                    }
                }
             }
            catch (Exception ex) {
                // Failures are logged and swallowed, so records added before the error stay cached
                // and callers see no exception.
                var message = "Error occured while creating full stored object cache.";
                ElrivioLogger.Get(typeof(StoredObjectCacheManager)).LogError(ex, message);
            }
        }
        public static void RecreateStoredViewCache(IElrivioSession session) {
            try {
                if (session.GetCurrentUserId().HasValue) {
                    var currentUserCriteria = ElrivioVisibilityHelper.ComposeCriteriaForCurrentUser(session);
                    var classInfo = session.GetClassInfo<StoredView>();
                    var favCriteria = FavoriteObjectManager.CreateFavoriteCriteria(typeof(StoredView));
                    using var view = new ElrivioXPView(session, classInfo);
                    view.AddProperty(nameof(StoredView.Name));
                    view.AddProperty(nameof(StoredView.Guid));
                    view.AddProperty(nameof(StoredView.TargetType), nameof(StoredView.TargetType));
                    view.AddProperty(nameof(StoredView.IsExcludedFromInheritedTypes));
                    view.AddProperty(nameof(StoredView.IdOriginal));
                    view.AddProperty(nameof(StoredView.OrderIndex));
                    view.AddProperty(nameof(StoredView.DataSetCanBeAppliedAsFilter));
                    view.AddProperty(nameof(StoredView.Type));
                    view.Criteria = DevExpress.Data.Filtering.CriteriaOperator.And(favCriteria,currentUserCriteria);
                    foreach (var row in view) {
                        var dtGuid = row[nameof(StoredView.Guid)];
                        if (dtGuid is Guid guId) {
                            // A missing view type defaults to ListView and a missing filter flag
                            // to false.
                            var obj = new CachedStoredObject {
                                Caption = (string)row[nameof(BaseReport.Name)],
                                IsExcludedFromInheritedTypes = (bool)row[nameof(StoredView.IsExcludedFromInheritedTypes)],
                                OrderIndex = (int?)row[nameof(BaseReport.OrderIndex)] ?? 0,
                                Guid = guId,
                                Type = StoredObjectType.View,
                                IdOriginal = (string)row[nameof(StoredView.IdOriginal)],
                                StoredViewType = (StoredViewType?)row[nameof(StoredView.Type)] ?? StoredViewType.ListView,
                                DataSetCanBeAppliedAsFilter = ((bool?)row[nameof(StoredView.DataSetCanBeAppliedAsFilter)]) ?? false,
                                TargetType = (BusinessModelType)row[nameof(StoredView.TargetType)],
                            };
                            // Views whose target type is missing or not valid are dropped.
                            if (obj.TargetType?.IsValid ?? false) {
                                Cache.Add(obj);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                var message = "Error occured while creating full stored object cache.";
                ElrivioLogger.Get(typeof(StoredObjectCacheManager)).LogError(ex, message);
            }
        }
        public static void RecraeteCache(IElrivioSession session, StoredObjectType? type = null) {
            // Without a type both kinds are cleared and reloaded, dashboards first, then views.
            if (type == null) {
                Cache.Clear();
                RecreateDashboardCache(session);
                RecreateStoredViewCache(session);
            }
            else {
                Cache.ClearByType(type.Value);
                if (type == StoredObjectType.Dashboard) {
                    RecreateDashboardCache(session);
                }
                else {
                    // Any type other than Dashboard reloads the stored views.
                    RecreateStoredViewCache(session);
                }
            }
        }
        /// <summary>
        /// Both lookups only read the shared cache and return nothing until a recreate call has
        /// loaded it.
        /// </summary>
        public static CachedStoredObject[] GetStoredListViews(Type objectType) => Cache.GetStoredViews(objectType);
        public static CachedStoredObject[] GetStoredDashboards() => Cache.GetStoredDashboards();
    }
}
