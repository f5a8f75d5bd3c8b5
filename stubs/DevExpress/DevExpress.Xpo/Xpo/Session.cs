// Stands in for DevExpress.Xpo.Session (the session of DevExpress XPO), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Logger;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo
{
    /// <summary>
    /// A session: the objects read from its data layer (one instance per record, by key), the objects created,
    /// changed and deleted in it, and the queries over them. A plain session writes a saved or deleted object at once
    /// unless a transaction is open; a <see cref="UnitOfWork"/> keeps everything until <see cref="UnitOfWork.CommitChanges"/>.
    /// </summary>
    [DesignerCategory("Component")]
    public partial class Session : Component, ISessionProvider, IDataLayerProvider
    {
        [ThreadStatic]
        private static Session constructingForLoad;

        private IDataLayer dataLayer;
        private readonly XPDictionary dictionary;
        private readonly IDisposable[] disposeOnDisconnect;
        private readonly Dictionary<ObjectKey, object> identityMap = new Dictionary<ObjectKey, object>();
        private readonly HashSet<object> newObjects = new HashSet<object>(RefComparer.Instance);
        private readonly OrderedObjectSet objectsToSave = new OrderedObjectSet();
        private readonly OrderedObjectSet objectsToDelete = new OrderedObjectSet();
        private bool explicitTransaction;
        private bool committing;
        private bool disposed;
        private XpoEvaluatorContextDescriptor descriptor;

        public Session() : this(XpoDefault.GetDataLayer())
        {
        }

        public Session(IDataLayer layer, params IDisposable[] disposeOnDisconnect)
        {
            dataLayer = layer ?? throw new ArgumentNullException(nameof(layer));
            dictionary = layer.Dictionary;
            this.disposeOnDisconnect = disposeOnDisconnect ?? Array.Empty<IDisposable>();
        }

        public Session(XPDictionary dictionary) : this(XpoDefault.GetDataLayer(dictionary))
        {
        }

        /// <summary>For nested units of work: works over the parent session instead of a data layer.</summary>
        internal Session(Session parent)
        {
            ParentSession = parent ?? throw new ArgumentNullException(nameof(parent));
            dataLayer = parent.DataLayer;
            dictionary = parent.Dictionary;
            disposeOnDisconnect = Array.Empty<IDisposable>();
        }

        /// <summary>The parent of a nested unit of work; null for other sessions.</summary>
        internal Session ParentSession { get; }

        #region properties and events

        /// <summary>The data layer; null once the session is disposed.</summary>
        public IDataLayer DataLayer => dataLayer;

        public XPDictionary Dictionary => dictionary;

        Session ISessionProvider.Session => this;

        public LockingOption LockingOption { get; set; } = LockingOption.Optimistic;

        /// <summary>True while changes are collected for a commit (always in a unit of work).</summary>
        public virtual bool InTransaction => explicitTransaction;

        public bool IsConnected => dataLayer != null;

        /// <summary>Whether the session is writing its changes (inside a commit).</summary>
        public bool IsObjectsSaving => committing;

        internal bool IsDisposedInternal => disposed;

        public AutoCreateOption AutoCreateOption => dataLayer?.AutoCreateOption ?? AutoCreateOption.None;

        public event SessionManipulationEventHandler BeforeCommitTransaction;
        public event SessionManipulationEventHandler AfterCommitTransaction;
        public event SessionManipulationEventHandler BeforeDisconnect;
        public event ObjectManipulationEventHandler ObjectLoaded;
        public event ObjectChangeEventHandler ObjectChanged;

        internal XpoEvaluatorContextDescriptor Descriptor => descriptor ??= new XpoEvaluatorContextDescriptor(this);

        /// <summary>String comparisons in criteria: as the in-memory store is set up, else ignoring case (as SQL collations do).</summary>
        internal bool CaseSensitive => (dataLayer as BaseDataLayer)?.ConnectionProvider is InMemoryDataStore store && store.CaseSensitive;

        #endregion

        #region metadata

        public XPClassInfo GetClassInfo(Type classType) => dictionary.GetClassInfo(classType);

        public XPClassInfo GetClassInfo<T>() => dictionary.GetClassInfo(typeof(T));

        public XPClassInfo GetClassInfo(object theObject)
        {
            if (theObject is IXPClassInfoProvider provider)
            {
                return provider.ClassInfo;
            }

            return dictionary.GetClassInfo(theObject);
        }

        public XPClassInfo GetClassInfo(string assemblyName, string className) => dictionary.GetClassInfo(assemblyName, className);

        #endregion

        #region object registration

        /// <summary>Called by the persistent base constructor; true when the session itself creates the object to load it.</summary>
        internal bool RegisterConstructed(PersistentBase obj)
        {
            ThrowIfDisposed();
            if (ReferenceEquals(constructingForLoad, this))
            {
                constructingForLoad = null;
                return true;
            }

            newObjects.Add(obj);
            if (InTransaction)
            {
                objectsToSave.Add(obj);
            }

            return false;
        }

        /// <summary>Creates an object of the class for loading (AfterConstruction is not called).</summary>
        internal object CreateObjectForLoading(XPClassInfo classInfo)
        {
            var previous = constructingForLoad;
            constructingForLoad = this;
            try
            {
                return classInfo.CreateObjectInstance(this);
            }
            finally
            {
                constructingForLoad = previous;
            }
        }

        private static XPClassInfo RootOf(XPClassInfo classInfo) => classInfo.IdClass ?? classInfo;

        /// <summary>Brings a key to the type of the key member.</summary>
        internal static object NormalizeKey(XPClassInfo classInfo, object key)
        {
            if (key is PersistentBase persistent)
            {
                key = persistent.ClassInfo.GetId(persistent);
            }

            if (key == null || key is DBNull)
            {
                return null;
            }

            var keyMember = RootOf(classInfo).KeyProperty;
            if (keyMember == null)
            {
                return key;
            }

            var type = Nullable.GetUnderlyingType(keyMember.StorageType) ?? keyMember.StorageType;
            return ValueConversion.ConvertTo(key, type);
        }

        internal object FindInIdentityMap(XPClassInfo classInfo, object key)
        {
            var normalized = NormalizeKey(classInfo, key);
            if (normalized == null)
            {
                return null;
            }

            return identityMap.TryGetValue(new ObjectKey(RootOf(classInfo), normalized), out var found) ? found : null;
        }

        internal void AddToIdentityMap(object obj)
        {
            var classInfo = GetClassInfo(obj);
            var key = NormalizeKey(classInfo, classInfo.GetId(obj));
            if (key != null && !IsDefaultKey(key))
            {
                identityMap[new ObjectKey(RootOf(classInfo), key)] = obj;
            }
        }

        internal void RemoveFromIdentityMap(object obj)
        {
            var classInfo = GetClassInfo(obj);
            var key = NormalizeKey(classInfo, classInfo.GetId(obj));
            if (key != null)
            {
                var mapKey = new ObjectKey(RootOf(classInfo), key);
                if (identityMap.TryGetValue(mapKey, out var found) && ReferenceEquals(found, obj))
                {
                    identityMap.Remove(mapKey);
                }
            }
        }

        internal static bool IsDefaultKey(object key)
        {
            return key == null || key is Guid g && g == Guid.Empty || (key is int i && i <= 0) || (key is long l && l <= 0) || (key is short s && s <= 0);
        }

        /// <summary>Every object the session holds: loaded, created and deleted ones.</summary>
        internal IEnumerable<object> GetLoadedObjects() => identityMap.Values.Concat(newObjects).Distinct(RefComparer.Instance);

        #endregion

        #region state queries

        public bool IsNewObject(object theObject) => theObject != null && (newObjects.Contains(theObject) || IsNewInParent(theObject));

        internal virtual bool IsNewInParent(object theObject) => false;

        internal bool IsNewHere(object theObject) => theObject != null && newObjects.Contains(theObject);

        internal void ForgetNew(object theObject) => newObjects.Remove(theObject);

        public bool IsObjectToSave(object theObject) => IsObjectToSave(theObject, false);

        public bool IsObjectToSave(object theObject, bool includeParent)
        {
            if (theObject == null)
            {
                return false;
            }

            if (objectsToSave.Contains(theObject))
            {
                return true;
            }

            return includeParent && ParentSession != null && this is NestedUnitOfWork nested && nested.GetParentObject(theObject) is object parent && ParentSession.IsObjectToSave(parent, true);
        }

        public bool IsObjectToDelete(object theObject) => IsObjectToDelete(theObject, false);

        public bool IsObjectToDelete(object theObject, bool includeParent)
        {
            if (theObject == null)
            {
                return false;
            }

            if (objectsToDelete.Contains(theObject))
            {
                return true;
            }

            return includeParent && ParentSession != null && this is NestedUnitOfWork nested && nested.GetParentObject(theObject) is object parent && ParentSession.IsObjectToDelete(parent, true);
        }

        /// <summary>True when the object is deleted in this session, or stored as deleted (GCRecord set).</summary>
        public bool IsObjectMarkedDeleted(object theObject)
        {
            if (theObject == null)
            {
                return false;
            }

            if (objectsToDelete.Contains(theObject))
            {
                return true;
            }

            if (theObject is PersistentBase persistent)
            {
                if (persistent.Invalidated)
                {
                    return true;
                }

                var gc = persistent.ClassInfo.GCRecordMember;
                return gc != null && gc.GetValue(persistent) != null;
            }

            return false;
        }

        public ICollection GetObjectsToSave() => GetObjectsToSave(false);

        public ICollection GetObjectsToSave(bool includeParent)
        {
            var result = objectsToSave.ToList();
            if (includeParent && this is NestedUnitOfWork nested)
            {
                foreach (var parentObject in ParentSession.GetObjectsToSave(true))
                {
                    var mine = nested.GetNestedObject(parentObject);
                    if (mine != null && !result.Contains(mine, RefComparer.Instance))
                    {
                        result.Add(mine);
                    }
                }
            }

            return result;
        }

        public ICollection GetObjectsToDelete() => GetObjectsToDelete(false);

        public ICollection GetObjectsToDelete(bool includeParent)
        {
            var result = objectsToDelete.ToList();
            if (includeParent && this is NestedUnitOfWork nested)
            {
                foreach (var parentObject in ParentSession.GetObjectsToDelete(true))
                {
                    var mine = nested.GetNestedObject(parentObject);
                    if (mine != null && !result.Contains(mine, RefComparer.Instance))
                    {
                        result.Add(mine);
                    }
                }
            }

            return result;
        }

        #endregion

        #region change tracking

        /// <summary>Called by persistent objects on a member change: records the change and keeps associations in step.</summary>
        internal void OnObjectChanged(PersistentBase obj, string propertyName, object oldValue, object newValue)
        {
            if (disposed)
            {
                return;
            }

            if (InTransaction && !objectsToDelete.Contains(obj) && !obj.Invalidated)
            {
                objectsToSave.Add(obj);
            }

            if (propertyName != null)
            {
                var member = obj.ClassInfo.FindMember(propertyName);
                if (member != null)
                {
                    SyncAssociation(obj, member, oldValue, newValue);
                }
            }

            ObjectChanged?.Invoke(this, new ObjectChangeEventArgs(this, obj, propertyName, oldValue, newValue));
        }

        /// <summary>Moves the object between the loaded association collections of the old and the new referenced owner.</summary>
        internal void SyncAssociation(PersistentBase obj, XPMemberInfo member, object oldValue, object newValue)
        {
            if (member.IsAssociation && member.ReferenceType != null && !member.IsCollection && !ReferenceEquals(oldValue, newValue))
            {
                var collectionMember = member.GetAssociatedMember();
                if (collectionMember != null)
                {
                    (oldValue as PersistentBase)?.FindCreatedCollection(collectionMember.Name)?.OnAssociatedReferenceRemoved(obj);
                    (newValue as PersistentBase)?.FindCreatedCollection(collectionMember.Name)?.OnAssociatedReferenceAdded(obj);
                }
            }
        }

        #endregion

        #region disposal

        protected void ThrowIfDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(GetType().Name, "The session is disposed.");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    BeforeDisconnect?.Invoke(this, new SessionManipulationEventArgs(this));
                }

                disposed = true;
                foreach (var obj in GetLoadedObjects().OfType<PersistentBase>())
                {
                    obj.Invalidated = true;
                }

                identityMap.Clear();
                newObjects.Clear();
                objectsToSave.Clear();
                objectsToDelete.Clear();
                OnDisposing();
                dataLayer = null;
                if (disposing)
                {
                    foreach (var item in disposeOnDisconnect)
                    {
                        item?.Dispose();
                    }
                }
            }

            base.Dispose(disposing);
        }

        internal virtual void OnDisposing()
        {
        }

        #endregion

        #region nested units of work

        /// <summary>Starts a unit of work whose commit goes into this session.</summary>
        public NestedUnitOfWork BeginNestedUnitOfWork()
        {
            ThrowIfDisposed();
            return CreateNestedUnitOfWork();
        }

        protected virtual NestedUnitOfWork CreateNestedUnitOfWork()
        {
            return new NestedUnitOfWork(this);
        }

        #endregion

        #region criteria

        public CriteriaOperator ParseCriteria(string criteria, out OperandValue[] criteriaParametersList)
        {
            return XpoObjectInCriteriaProcessingHelper.ParseCriteria(this, criteria, out criteriaParametersList);
        }

        public CriteriaOperator ParseCriteria(string criteria, params object[] parameters)
        {
            return XpoObjectInCriteriaProcessingHelper.ParseCriteria(this, criteria, parameters);
        }

        /// <summary>An evaluator over objects of the class (references compared with keys are compared by key).</summary>
        internal ExpressionEvaluator CreateEvaluator(CriteriaOperator criteria, XPClassInfo classInfo = null)
        {
            return new ExpressionEvaluator(Descriptor, ReferenceKeyCriteriaPatcher.Patch(this, criteria, classInfo), CaseSensitive);
        }

        internal object EvaluateOnObject(object obj, CriteriaOperator expression) => CreateEvaluator(expression, (obj as PersistentBase)?.ClassInfo).Evaluate(obj);

        internal bool FitObject(object obj, CriteriaOperator criteria) => CreateEvaluator(criteria, (obj as PersistentBase)?.ClassInfo).Fit(obj);

        #endregion

        #region helpers

        private void RaiseObjectEvent(ObjectManipulationEventHandler handler, object obj)
        {
            handler?.Invoke(this, new ObjectManipulationEventArgs(this, obj));
        }

        internal static void Log(string text) => LogManager.Log(LogMessageType.SessionEvent, text);

        /// <summary>Compares objects by reference.</summary>
        internal sealed class RefComparer : IEqualityComparer<object>
        {
            public static readonly RefComparer Instance = new RefComparer();

            public new bool Equals(object x, object y) => ReferenceEquals(x, y);

            public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
        }

        /// <summary>Objects in the order they were added, each once.</summary>
        internal sealed class OrderedObjectSet : IEnumerable<object>
        {
            private readonly List<object> list = new List<object>();
            private readonly HashSet<object> set = new HashSet<object>(RefComparer.Instance);

            public int Count => list.Count;

            public bool Add(object obj)
            {
                if (obj == null || !set.Add(obj))
                {
                    return false;
                }

                list.Add(obj);
                return true;
            }

            public bool Remove(object obj)
            {
                if (!set.Remove(obj))
                {
                    return false;
                }

                list.Remove(obj);
                return true;
            }

            public bool Contains(object obj) => obj != null && set.Contains(obj);

            public void Clear()
            {
                list.Clear();
                set.Clear();
            }

            public IEnumerator<object> GetEnumerator() => list.ToList().GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        internal readonly struct ObjectKey : IEquatable<ObjectKey>
        {
            public ObjectKey(XPClassInfo root, object key)
            {
                Root = root;
                Key = key;
            }

            public XPClassInfo Root { get; }
            public object Key { get; }

            public bool Equals(ObjectKey other) => ReferenceEquals(Root, other.Root) && Equals(Key, other.Key);

            public override bool Equals(object obj) => obj is ObjectKey other && Equals(other);

            public override int GetHashCode() => (RuntimeHelpers.GetHashCode(Root) * 397) ^ (Key?.GetHashCode() ?? 0);
        }

        #endregion
    }
}
