// Stands in for DevExpress.Xpo.Session (queries: objects, keys, aggregates), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo
{
    public partial class Session
    {
        #region candidates and the common query

        /// <summary>
        /// Objects of the class as the layer below sees them: for a session over a data layer the stored objects
        /// (loaded into this session, one instance per record); for a nested unit of work the parent's objects,
        /// including the parent's unsaved changes, as nested copies.
        /// </summary>
        internal virtual IEnumerable<object> GetSourceObjects(XPClassInfo classInfo, bool selectDeleted, bool force)
        {
            return LoadStoredObjects(classInfo, selectDeleted, force);
        }

        /// <summary>
        /// Candidates of a query: what the layer below holds; in transaction mode also the objects created here and
        /// without the objects deleted here.
        /// </summary>
        internal List<object> GetCandidates(XPClassInfo classInfo, bool selectDeleted, bool force, bool inTransaction, CriteriaOperator storeCriteria = null)
        {
            ThrowIfDisposed();
            var result = new List<object>();
            var seen = new HashSet<object>(RefComparer.Instance);
            // with criteria a SQL store reads only the rows that can fit; the objects changed here are added, as their rows may not fit
            var source = ReferenceEquals(storeCriteria, null) ? GetSourceObjects(classInfo, selectDeleted, force)
                : LoadStoredObjects(classInfo, selectDeleted, force, storeCriteria).Concat(objectsToSave.Where(o => !newObjects.Contains(o)).ToList());
            foreach (var obj in source)
            {
                if (obj != null && seen.Add(obj) && GetClassInfo(obj).IsAssignableTo(classInfo))
                {
                    result.Add(obj);
                }
            }

            if (inTransaction)
            {
                foreach (var obj in newObjects.ToList())
                {
                    if (seen.Add(obj) && GetClassInfo(obj).IsAssignableTo(classInfo))
                    {
                        result.Add(obj);
                    }
                }

                if (!selectDeleted)
                {
                    result.RemoveAll(o => objectsToDelete.Contains(o));
                }
            }

            return result;
        }

        /// <summary>Objects of the class that fit the criteria, sorted and cut as asked.</summary>
        internal List<object> QueryObjects(XPClassInfo classInfo, CriteriaOperator criteria, SortingCollection sorting, int skip, int top, bool selectDeleted, bool force, bool inTransaction, Func<object, bool> predicate)
        {
            IEnumerable<object> objects = GetCandidates(classInfo, selectDeleted, force, inTransaction, ParentSession == null && !IsEmptyCriteria(criteria) ? criteria : null);
            if (predicate != null)
            {
                objects = objects.Where(predicate);
            }

            // XPO filters stored objects by criteria in the data store. This stub instead tests
            // every candidate in memory, using the current values of the instances this session
            // holds. An object whose unsaved changes make it stop fitting is therefore dropped
            // here, and one whose changes make it fit is kept.
            if (!IsEmptyCriteria(criteria))
            {
                var evaluator = CreateEvaluator(criteria, classInfo);
                objects = objects.Where(o => evaluator.Fit(o));
            }

            objects = Sort(objects, sorting, classInfo);
            if (skip > 0)
            {
                objects = objects.Skip(skip);
            }

            if (top > 0)
            {
                objects = objects.Take(top);
            }

            return objects.ToList();
        }

        private static bool IsEmptyCriteria(CriteriaOperator criteria)
        {
            if (ReferenceEquals(criteria, null))
            {
                return true;
            }

            return criteria is OperandValue value && value.Value is bool b && b;
        }

        internal IEnumerable<object> Sort(IEnumerable<object> objects, SortingCollection sorting, XPClassInfo classInfo)
        {
            if (sorting == null || sorting.Count == 0)
            {
                return objects;
            }

            var comparer = new InMemoryDataStore.ValueComparer(CaseSensitive);
            IOrderedEnumerable<object> ordered = null;
            foreach (var sort in sorting)
            {
                if (ReferenceEquals(sort?.Property, null))
                {
                    continue;
                }

                var evaluator = CreateEvaluator(sort.Property, classInfo);
                Func<object, object> key = o => evaluator.Evaluate(o);
                if (ordered == null)
                {
                    ordered = sort.Direction == SortingDirection.Descending ? objects.OrderByDescending(key, comparer) : objects.OrderBy(key, comparer);
                }
                else
                {
                    ordered = sort.Direction == SortingDirection.Descending ? ordered.ThenByDescending(key, comparer) : ordered.ThenBy(key, comparer);
                }
            }

            return ordered ?? objects;
        }

        #endregion

        #region GetObjects

        public ICollection GetObjects(XPClassInfo classInfo, CriteriaOperator criteria, SortingCollection sorting, int topSelectedRecords, bool selectDeleted, bool force)
        {
            return GetObjects(classInfo, criteria, sorting, 0, topSelectedRecords, selectDeleted, force);
        }

        /// <summary>Stored objects of the class that fit the criteria (the session's unsaved new objects are not included).</summary>
        public ICollection GetObjects(XPClassInfo classInfo, CriteriaOperator criteria, SortingCollection sorting, int skipSelectedRecords, int topSelectedRecords, bool selectDeleted, bool force)
        {
            return QueryObjects(classInfo, criteria, sorting, skipSelectedRecords, topSelectedRecords, selectDeleted, force, false, null);
        }

        public ICollection[] GetObjects(params ObjectsQuery[] queries)
        {
            return queries.Select(q => (ICollection)QueryObjects(q.ClassInfo, q.Criteria, q.Sorting, q.SkipSelectedRecords, q.TopSelectedRecords,
                q.CollectionCriteriaPatcher?.SelectDeleted ?? false, q.Force, q.InTransaction, q.Predicate)).ToArray();
        }

        public Task<ICollection> GetObjectsAsync(XPClassInfo classInfo, CriteriaOperator criteria, SortingCollection sorting, int skipSelectedRecords, int topSelectedRecords, bool selectDeleted, bool force, CancellationToken cancellationToken = default)
        {
            // Unlike XPO, whose async queries run against the data layer asynchronously, this stub
            // checks the token only once, runs the synchronous query and returns an already
            // completed task. The other async methods in this stub do the same.
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(GetObjects(classInfo, criteria, sorting, skipSelectedRecords, topSelectedRecords, selectDeleted, force));
        }

        public Task<ICollection[]> GetObjectsAsync(ObjectsQuery[] queries, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(GetObjects(queries));
        }

        /// <summary>Objects of the class in this session's current state (its new objects included, its deleted ones not).</summary>
        public ICollection GetObjectsInTransaction(XPClassInfo classInfo, CriteriaOperator criteria, bool selectDeleted)
        {
            return QueryObjects(classInfo, criteria, null, 0, 0, selectDeleted, false, true, null);
        }

        /// <summary>The objects of the class this session has loaded or created.</summary>
        public ICollection GetObjectsFromSession(XPClassInfo classInfo)
        {
            return GetLoadedObjects().Where(o => GetClassInfo(o).IsAssignableTo(classInfo)).ToList();
        }

        #endregion

        #region FindObject

        public object FindObject(Type classType, CriteriaOperator criteria) => FindObject(classType, criteria, false);

        public object FindObject(Type classType, CriteriaOperator criteria, bool selectDeleted) => FindObject(GetClassInfo(classType), criteria, selectDeleted);

        public object FindObject(XPClassInfo classInfo, CriteriaOperator criteria) => FindObject(classInfo, criteria, false);

        public object FindObject(XPClassInfo classInfo, CriteriaOperator criteria, bool selectDeleted)
        {
            return FindObject(PersistentCriteriaEvaluationBehavior.BeforeTransaction, classInfo, criteria, selectDeleted);
        }

        public object FindObject(PersistentCriteriaEvaluationBehavior criteriaEvaluationBehavior, XPClassInfo classInfo, CriteriaOperator criteria)
        {
            return FindObject(criteriaEvaluationBehavior, classInfo, criteria, false);
        }

        /// <summary>The first object that fits; InTransaction also finds unsaved new objects and skips objects deleted here.</summary>
        public object FindObject(PersistentCriteriaEvaluationBehavior criteriaEvaluationBehavior, XPClassInfo classInfo, CriteriaOperator criteria, bool selectDeleted)
        {
            var inTransaction = criteriaEvaluationBehavior == PersistentCriteriaEvaluationBehavior.InTransaction;
            return QueryObjects(classInfo, criteria, null, 0, 1, selectDeleted, false, inTransaction, null).FirstOrDefault();
        }

        public object FindObject(PersistentCriteriaEvaluationBehavior criteriaEvaluationBehavior, Type classType, CriteriaOperator criteria, bool selectDeleted = false)
        {
            return FindObject(criteriaEvaluationBehavior, GetClassInfo(classType), criteria, selectDeleted);
        }

        public T FindObject<T>(CriteriaOperator criteria) => FindObject<T>(criteria, false);

        public T FindObject<T>(CriteriaOperator criteria, bool selectDeleted) => (T)FindObject(typeof(T), criteria, selectDeleted);

        public T FindObject<T>(PersistentCriteriaEvaluationBehavior criteriaEvaluationBehavior, CriteriaOperator criteria)
        {
            return FindObject<T>(criteriaEvaluationBehavior, criteria, false);
        }

        public T FindObject<T>(PersistentCriteriaEvaluationBehavior criteriaEvaluationBehavior, CriteriaOperator criteria, bool selectDeleted)
        {
            return (T)FindObject(criteriaEvaluationBehavior, GetClassInfo(typeof(T)), criteria, selectDeleted);
        }

        #endregion

        #region GetObjectByKey

        public object GetObjectByKey(XPClassInfo classInfo, object id) => GetObjectByKey(classInfo, id, false);

        /// <summary>The object with the key: the instance this session holds, else the one loaded from the layer below; null if there is none.</summary>
        public object GetObjectByKey(XPClassInfo classInfo, object id, bool alwaysGetFromDataStore)
        {
            ThrowIfDisposed();
            if (classInfo == null)
            {
                throw new ArgumentNullException(nameof(classInfo));
            }

            var key = NormalizeKey(classInfo, id);
            if (key == null)
            {
                return null;
            }

            var result = GetObjectByKeyCore(classInfo, key, false, alwaysGetFromDataStore);
            return result != null && GetClassInfo(result).IsAssignableTo(classInfo) ? result : null;
        }

        /// <summary>The object with the key, from this session or the layer below.</summary>
        internal virtual object GetObjectByKeyCore(XPClassInfo classInfo, object key, bool selectDeleted, bool alwaysGetFromDataStore)
        {
            var found = FindInIdentityMap(classInfo, key);
            if (found == null)
            {
                var root = RootOf(classInfo);
                found = newObjects.FirstOrDefault(o => RootOf(GetClassInfo(o)) == root && Equals(NormalizeKey(classInfo, GetClassInfo(o).GetId(o)), key));
                if (found != null)
                {
                    return found;
                }

                return LoadStoredObjectByKey(classInfo, key, selectDeleted);
            }

            if (alwaysGetFromDataStore && !objectsToSave.Contains(found) && !newObjects.Contains(found))
            {
                ReloadFromSource(found);
            }

            return found;
        }

        public object GetObjectByKey(Type classType, object id) => GetObjectByKey(GetClassInfo(classType), id, false);

        public object GetObjectByKey(Type classType, object id, bool alwaysGetFromDataStore) => GetObjectByKey(GetClassInfo(classType), id, alwaysGetFromDataStore);

        public T GetObjectByKey<T>(object id) => (T)GetObjectByKey(typeof(T), id, false);

        public T GetObjectByKey<T>(object id, bool alwaysGetFromDataStore) => (T)GetObjectByKey(typeof(T), id, alwaysGetFromDataStore);

        public Task<object> GetObjectByKeyAsync(XPClassInfo classInfo, object id, bool alwaysGetFromDataStore = false, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(GetObjectByKey(classInfo, id, alwaysGetFromDataStore));
        }

        public Task<object> GetObjectByKeyAsync(Type classType, object id, bool alwaysGetFromDataStore = false, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(GetObjectByKey(classType, id, alwaysGetFromDataStore));
        }

        public Task<object> GetObjectByKeyAsync(Type classType, object id, CancellationToken cancellationToken)
        {
            return GetObjectByKeyAsync(classType, id, false, cancellationToken);
        }

        public Task<T> GetObjectByKeyAsync<T>(object id, bool alwaysGetFromDataStore = false, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(GetObjectByKey<T>(id, alwaysGetFromDataStore));
        }

        public Task<T> GetObjectByKeyAsync<T>(object id, CancellationToken cancellationToken)
        {
            return GetObjectByKeyAsync<T>(id, false, cancellationToken);
        }

        public ICollection GetObjectsByKey(XPClassInfo classInfo, ICollection idCollection, bool alwaysGetFromDataStore)
        {
            var result = new List<object>();
            if (idCollection == null)
            {
                return result;
            }

            foreach (var id in idCollection)
            {
                var obj = GetObjectByKey(classInfo, id, alwaysGetFromDataStore);
                if (obj != null)
                {
                    result.Add(obj);
                }
            }

            return result;
        }

        public Task<ICollection> GetObjectsByKeyAsync(XPClassInfo classInfo, ICollection idCollection, bool alwaysGetFromDataStore, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(GetObjectsByKey(classInfo, idCollection, alwaysGetFromDataStore));
        }

        /// <summary>The key of an object of this session.</summary>
        public object GetKeyValue(object theObject) => theObject == null ? null : GetClassInfo(theObject).GetId(theObject);

        #endregion

        #region Evaluate

        /// <summary>Computes an aggregate expression (Count(), Sum([X]) ...) over the stored objects of the class that fit the criteria.</summary>
        public object Evaluate(XPClassInfo classInfo, CriteriaOperator expression, CriteriaOperator criteria)
        {
            // XPO computes the aggregate in the data store from saved data. This stub evaluates
            // the expression in memory over the objects QueryObjects returns, so unsaved changes
            // to loaded objects can change the result here.
            var objects = QueryObjects(classInfo, criteria, null, 0, 0, false, false, false, null);
            return CreateEvaluator(expression, classInfo).EvaluateOnObjects(objects);
        }

        public object Evaluate(Type objectType, CriteriaOperator expression, CriteriaOperator criteria) => Evaluate(GetClassInfo(objectType), expression, criteria);

        public object Evaluate<ClassType>(CriteriaOperator expression, CriteriaOperator criteria) => Evaluate(typeof(ClassType), expression, criteria);

        public Task<object> EvaluateAsync(XPClassInfo classInfo, CriteriaOperator expression, CriteriaOperator criteria, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(Evaluate(classInfo, expression, criteria));
        }

        public Task<object> EvaluateAsync(Type objectType, CriteriaOperator expression, CriteriaOperator criteria, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(Evaluate(objectType, expression, criteria));
        }

        #endregion

        #region PreFetch

        /// <summary>Loads the given members (references and collections) of the objects ahead.</summary>
        public void PreFetch(XPClassInfo classInfo, IEnumerable objects, params string[] propertyPaths)
        {
            if (objects == null || propertyPaths == null)
            {
                return;
            }

            // Unlike XPO's PreFetch, which also loads delayed properties, this stub loads only
            // collections. A path whose first step is not a collection loads nothing.
            foreach (var obj in objects)
            {
                foreach (var path in propertyPaths)
                {
                    // A path through a collection ("Items.Children") loads its first step; the rest load when read.
                    if (!string.IsNullOrEmpty(path) && Descriptor.GetPropertyValue(obj, path.Split('.')[0]) is XPBaseCollection collection)
                    {
                        collection.Load();
                    }
                }
            }
        }

        public void PreFetch<T>(IEnumerable<T> objects, params string[] propertyPaths) where T : class
        {
            PreFetch(GetClassInfo(typeof(T)), objects, propertyPaths);
        }

        public Task PreFetchAsync(XPClassInfo classInfo, IEnumerable objects, CancellationToken cancellationToken, params string[] propertyPaths)
        {
            cancellationToken.ThrowIfCancellationRequested();
            PreFetch(classInfo, objects, propertyPaths);
            return Task.CompletedTask;
        }

        public Task PreFetchAsync<T>(IEnumerable<T> objects, CancellationToken cancellationToken, params string[] propertyPaths) where T : class
        {
            cancellationToken.ThrowIfCancellationRequested();
            PreFetch(objects, propertyPaths);
            return Task.CompletedTask;
        }

        #endregion
    }
}
