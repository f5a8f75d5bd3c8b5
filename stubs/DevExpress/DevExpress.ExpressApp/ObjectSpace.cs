// Stands in for DevExpress.ExpressApp (XafTypesInfo, IObjectSpace and its companions, BaseObjectSpace,
// NonPersistentObjectSpace, NonPersistentObjectSpaceProvider, IModelDifference, IDataLockingManager), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Xpo;

namespace DevExpress.ExpressApp
{
    /// <summary>The application's types info.</summary>
    public static class XafTypesInfo
    {
        private static readonly object sync = new object();
        private static TypesInfo instance;

        /// <summary>One <see cref="TypesInfo"/> for the process, with the non-persistent and the XPO entity stores.</summary>
        public static ITypesInfo Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (sync)
                    {
                        if (instance == null)
                        {
                            var typesInfo = new TypesInfo();
                            typesInfo.AddEntityStore(new NonPersistentTypeInfoSource(typesInfo));
                            instance = typesInfo;
                            XpoTypesInfoHelper.GetXpoTypeInfoSource();
                        }
                    }
                }

                return instance;
            }
        }
    }

    /// <summary>An object space that can tell which of its objects others changed since they were loaded.</summary>
    public interface IDataLockingManager
    {
        bool IsActive { get; }

        SystemModule.DataLockingInfo GetDataLockingInfo();
    }

    /// <summary>A unit of work over business objects: what XAF's views and the project's code read, create, change and commit.</summary>
    public interface IObjectSpace : IDisposable
    {
        event EventHandler Disposed;

        /// <summary>Raised after the object space has read its objects again.</summary>
        event EventHandler Reloaded;

        /// <summary>Raised when a property of an object the object space tracks changed.</summary>
        event EventHandler<ObjectChangedEventArgs> ObjectChanged;

        event EventHandler Committed;

        /// <summary>Raised before the changes are committed; a handler can cancel the commit.</summary>
        event EventHandler<CancelEventArgs> Committing;

        event EventHandler ModifiedChanged;

        /// <summary>The objects changed since the last commit or rollback.</summary>
        IList ModifiedObjects { get; }

        /// <summary>Whether the object is deleted in this object space (to be deleted at commit, or deleted).</summary>
        bool IsDeletedObject(object obj);

        bool IsDisposed { get; }

        ITypesInfo TypesInfo { get; }

        bool IsModified { get; }

        /// <summary>What the object space belongs to (a view, say); null when nothing owns it.</summary>
        object Owner { get; set; }

        object CreateObject(Type type);

        T CreateObject<T>();

        IList GetObjects(Type type, CriteriaOperator criteria);

        /// <summary>How many objects of the type fit the criteria.</summary>
        int GetObjectsCount(Type type, CriteriaOperator criteria);

        /// <summary>The object of this space read anew from the store (its unsaved changes dropped); null when it has none here.</summary>
        object ReloadObject(object obj);

        /// <summary>Reads criteria text into criteria.</summary>
        CriteriaOperator ParseCriteria(string criteria);

        IList<T> GetObjects<T>(CriteriaOperator criteria);

        IList<T> GetObjects<T>();

        object FindObject(Type type, CriteriaOperator criteria);

        T FindObject<T>(CriteriaOperator criteria);

        object GetObjectByKey(Type type, object key);

        T GetObjectByKey<T>(object key);

        object GetObjectKey(Type type, string objectKeyString);

        object GetObjectByHandle(string handle);

        object GetKeyValue(object obj);

        string GetKeyValueAsString(object obj);

        /// <summary>The given object as an object of this space (the same record); null when it has none here.</summary>
        object GetObject(object obj);

        T GetObject<T>(T obj);

        bool Contains(object obj);

        bool IsNewObject(object obj);

        void Delete(object obj);

        void SetModified(object obj);

        void CommitChanges();

        void Rollback();

        /// <summary>Drops the changes (the stand-in asks no confirmation); true when they were dropped.</summary>
        bool Rollback(bool askConfirmation);

        void Refresh();

        /// <summary>Raised before the object space reads its objects anew; a handler can cancel it.</summary>
        event EventHandler<CancelEventArgs> Refreshing;

        /// <summary>The objects that the next commit saves.</summary>
        ICollection GetObjectsToSave(bool includeParent);

        /// <summary>Whether the next commit saves the object.</summary>
        bool IsObjectToSave(object obj);

        /// <summary>Whether the object fits the criteria; null when there is no object.</summary>
        bool? IsObjectFitForCriteria(object obj, CriteriaOperator criteria);

        /// <summary>Whether changes of non-persistent objects mark the object space as modified.</summary>
        bool NonPersistentChangesEnabled { get; set; }

        /// <summary>The name of the database the object space works on; null when it works on none.</summary>
        string Database { get; }

        bool CanInstantiate(Type type);

        bool IsKnownType(Type type);

        IObjectSpace CreateNestedObjectSpace();

        ExpressionEvaluator GetExpressionEvaluator(Type type, CriteriaOperator criteria);
    }

    /// <summary>An object space working inside another one, whose changes go to the parent on commit.</summary>
    public interface INestedObjectSpace : IObjectSpace
    {
        IObjectSpace ParentObjectSpace { get; }
    }

    /// <summary>An object that knows the object space it belongs to.</summary>
    public interface IObjectSpaceLink
    {
        IObjectSpace ObjectSpace { get; set; }
    }

    /// <summary>An object that wants to hear when an object space creates, loads or saves it.</summary>
    public interface IXafEntityObject
    {
        void OnCreated();

        void OnLoaded();

        void OnSaving();
    }

    /// <summary>A record that stands for a row of a view rather than for a business object of its own.</summary>
    public interface IObjectRecord
    {
    }

    public interface IObjectSpaceFactory
    {
        IObjectSpace CreateObjectSpace(Type objectType);
    }

    /// <summary>
    /// What the object spaces share: type lookups, handles and keys, the modified objects, additional object spaces,
    /// reloading and disposal.
    /// </summary>
    public abstract class BaseObjectSpace : IObjectSpace
    {
        private readonly List<object> modifiedObjects = new List<object>();
        private readonly HashSet<object> modifiedSet = new HashSet<object>(ReferenceComparer.Instance);
        private bool isModified;

        protected BaseObjectSpace(ITypesInfo typesInfo, IEntityStore entityStore)
        {
            TypesInfo = typesInfo ?? XafTypesInfo.Instance;
            EntityStore = entityStore;
        }

        public event EventHandler Disposed;

        public event EventHandler Reloading;

        public event EventHandler Reloaded;

        public event EventHandler Committed;

        public event EventHandler<CancelEventArgs> Committing;

        public event EventHandler ModifiedChanged;

        public ITypesInfo TypesInfo { get; }

        public virtual bool IsDeletedObject(object obj) => false;

        public IEntityStore EntityStore { get; }

        public bool IsDisposed { get; private set; }

        /// <summary>Object spaces disposed, reloaded and committed together with this one.</summary>
        public IList<IObjectSpace> AdditionalObjectSpaces { get; } = new List<IObjectSpace>();

        public bool AutoDisposeAdditionalObjectSpaces { get; set; }

        public object Owner { get; set; }

        public virtual bool IsModified => isModified;

        public IList ModifiedObjects => modifiedObjects.ToList();

        public virtual void SetModified(object obj)
        {
            bool wasModified = isModified;
            isModified = true;
            if (!wasModified)
            {
                ModifiedChanged?.Invoke(this, EventArgs.Empty);
            }

            if (obj != null && modifiedSet.Add(obj))
            {
                modifiedObjects.Add(obj);
            }
        }

        public event EventHandler<ObjectChangedEventArgs> ObjectChanged;

        /// <summary>Marks the sender modified; object spaces subscribe it to the PropertyChanged event of objects they track.</summary>
        protected void Object_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsDisposed)
            {
                SetModified(sender);
                ObjectChanged?.Invoke(this, new ObjectChangedEventArgs(sender, e.PropertyName, null, null));
            }
        }

        protected void ClearModified()
        {
            bool wasModified = isModified;
            isModified = false;
            if (wasModified)
            {
                ModifiedChanged?.Invoke(this, EventArgs.Empty);
            }

            modifiedObjects.Clear();
            modifiedSet.Clear();
        }

        public object CreateObject(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            var result = CreateObjectCore(type);
            // An object of a type the space does not keep (a dialog made with its session) leaves nothing to save.
            if (IsKnownType(type))
            {
                SetModified(result);
            }

            return result;
        }

        public T CreateObject<T>() => (T)CreateObject(typeof(T));

        protected abstract object CreateObjectCore(Type type);

        /// <summary>Takes a newly made object into the space: links it, tells it it was created and marks it modified.</summary>
        protected virtual void AcceptNewObject(object obj)
        {
            if (obj is IObjectSpaceLink link)
            {
                link.ObjectSpace = this;
            }

            if (obj is IXafEntityObject entity)
            {
                entity.OnCreated();
            }
        }

        public abstract IList GetObjects(Type type, CriteriaOperator criteria);

        public virtual CriteriaOperator ParseCriteria(string criteria) => CriteriaOperator.Parse(criteria);

        public IList<T> GetObjects<T>(CriteriaOperator criteria) => GetObjects(typeof(T), criteria).Cast<T>().ToList();

        public IList<T> GetObjects<T>() => GetObjects<T>(null);

        public abstract object FindObject(Type type, CriteriaOperator criteria);

        public T FindObject<T>(CriteriaOperator criteria) => (T)FindObject(typeof(T), criteria);

        public abstract object GetObjectByKey(Type type, object key);

        public T GetObjectByKey<T>(object key) => (T)GetObjectByKey(typeof(T), key);

        public T GetObject<T>(T obj) => (T)GetObject((object)obj);

        public abstract object GetObject(object obj);

        public abstract bool Contains(object obj);

        public abstract bool IsNewObject(object obj);

        public abstract void Delete(object obj);

        public abstract bool IsKnownType(Type type);

        public virtual bool CanInstantiate(Type type) => type != null && IsKnownType(type) && TypesInfo.CanInstantiate(type);

        public abstract IObjectSpace CreateNestedObjectSpace();

        public virtual ExpressionEvaluator GetExpressionEvaluator(Type type, CriteriaOperator criteria)
        {
            return new ExpressionEvaluator(new EvaluatorContextDescriptorDefault(type), criteria, false);
        }

        /// <summary>The key of the object: the value of its type's key member.</summary>
        public virtual object GetKeyValue(object obj) => GetKeyValue(TypesInfo, obj);

        public virtual string GetKeyValueAsString(object obj) => GetKeyValueAsString(TypesInfo, obj);

        public static object GetKeyValue(ITypesInfo typesInfo, object obj)
        {
            if (obj == null)
            {
                return null;
            }

            var keyMember = (typesInfo ?? XafTypesInfo.Instance).FindTypeInfo(obj.GetType())?.KeyMember;
            return keyMember?.GetValue(obj);
        }

        public static string GetKeyValueAsString(ITypesInfo typesInfo, object obj)
        {
            var key = GetKeyValue(typesInfo, obj);
            return key == null ? null : Convert.ToString(key, CultureInfo.InvariantCulture);
        }

        /// <summary>Converts a key written as text into a value of the type's key member type.</summary>
        public virtual object GetObjectKey(Type type, string objectKeyString)
        {
            if (objectKeyString == null)
            {
                return null;
            }

            var keyType = TypesInfo.FindTypeInfo(type)?.KeyMember?.MemberType;
            keyType = keyType == null ? null : Nullable.GetUnderlyingType(keyType) ?? keyType;
            if (keyType == null || keyType == typeof(string))
            {
                return objectKeyString;
            }

            if (keyType == typeof(Guid))
            {
                return Guid.Parse(objectKeyString);
            }

            if (keyType.IsEnum)
            {
                return Enum.Parse(keyType, objectKeyString);
            }

            return Convert.ChangeType(objectKeyString, keyType, CultureInfo.InvariantCulture);
        }

        /// <summary>The object a handle "Full.Type.Name(key)" names; null when the handle names none.</summary>
        public virtual object GetObjectByHandle(string handle)
        {
            if (string.IsNullOrWhiteSpace(handle))
            {
                return null;
            }

            var open = handle.IndexOf('(');
            if (open <= 0 || !handle.EndsWith(")", StringComparison.Ordinal))
            {
                throw new ArgumentException($"'{handle}' is no object handle of the form 'Type(key)'.", nameof(handle));
            }

            var typeName = handle.Substring(0, open);
            var keyString = handle.Substring(open + 1, handle.Length - open - 2);
            var typeInfo = TypesInfo.FindTypeInfo(typeName);
            if (typeInfo == null)
            {
                return null;
            }

            return GetObjectByKey(typeInfo.Type, GetObjectKey(typeInfo.Type, keyString));
        }

        public void CommitChanges()
        {
            var committing = new CancelEventArgs();
            Committing?.Invoke(this, committing);
            if (committing.Cancel)
            {
                return;
            }

            foreach (var additional in AdditionalObjectSpaces.ToArray())
            {
                if (additional.IsModified)
                {
                    additional.CommitChanges();
                }
            }

            DoCommit();
            ClearModified();
            Committed?.Invoke(this, EventArgs.Empty);
        }

        protected abstract void DoCommit();

        public void Rollback()
        {
            foreach (var additional in AdditionalObjectSpaces.ToArray())
            {
                additional.Rollback();
            }

            DoRollback();
            ClearModified();
        }

        protected abstract void DoRollback();

        public bool Rollback(bool askConfirmation)
        {
            Rollback();
            return true;
        }

        public event EventHandler<CancelEventArgs> Refreshing;

        /// <summary>Drops the changes and reads the objects anew, unless a Refreshing handler cancels.</summary>
        public void Refresh()
        {
            var refreshing = new CancelEventArgs();
            Refreshing?.Invoke(this, refreshing);
            if (!refreshing.Cancel)
            {
                Reload();
            }
        }

        public virtual int GetObjectsCount(Type type, CriteriaOperator criteria) => GetObjects(type, criteria).Count;

        public virtual object ReloadObject(object obj) => GetObject(obj);

        public virtual ICollection GetObjectsToSave(bool includeParent) => ModifiedObjects;

        public virtual bool IsObjectToSave(object obj) => obj != null && modifiedSet.Contains(obj);

        public bool? IsObjectFitForCriteria(object obj, CriteriaOperator criteria)
        {
            if (obj == null)
            {
                return null;
            }

            return ReferenceEquals(criteria, null) || GetExpressionEvaluator(obj.GetType(), criteria).Fit(obj);
        }

        public bool NonPersistentChangesEnabled { get; set; }

        public virtual string Database => null;

        public void Reload()
        {
            Reloading?.Invoke(this, EventArgs.Empty);
            ReloadCore(() =>
            {
                foreach (var additional in AdditionalObjectSpaces.ToArray())
                {
                    additional.Refresh();
                }

                DoReload();
                ClearModified();
            }, null);
            Reloaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Runs the reload <paramref name="body"/>, then the <paramref name="finalizer"/>.</summary>
        protected virtual void ReloadCore(Action body, Action finalizer)
        {
            try
            {
                body?.Invoke();
            }
            finally
            {
                finalizer?.Invoke();
            }
        }

        protected abstract void DoReload();

        public virtual void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            IsDisposed = true;
            DisposeCore();
            if (AutoDisposeAdditionalObjectSpaces)
            {
                foreach (var additional in AdditionalObjectSpaces.ToArray())
                {
                    additional.Dispose();
                }
            }

            AdditionalObjectSpaces.Clear();
            modifiedObjects.Clear();
            modifiedSet.Clear();
            Disposed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void DisposeCore()
        {
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            public new bool Equals(object x, object y) => ReferenceEquals(x, y);

            public int GetHashCode(object obj) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
        }
    }

    /// <summary>An object space over objects that nothing stores: it keeps the objects it created or was handed.</summary>
    public class NonPersistentObjectSpace : BaseObjectSpace
    {
        private readonly List<object> objects = new List<object>();
        private readonly List<object> newObjects = new List<object>();
        private readonly List<object> deletedObjects = new List<object>();

        public NonPersistentObjectSpace(ITypesInfo typesInfo, IEntityStore entityStore)
            : base(typesInfo, entityStore)
        {
        }

        public NonPersistentObjectSpace(ITypesInfo typesInfo)
            : this(typesInfo, (typesInfo as TypesInfo)?.FindEntityStore(typeof(NonPersistentTypeInfoSource)))
        {
        }

        protected override object CreateObjectCore(Type type)
        {
            var result = Activator.CreateInstance(type);
            AcceptNewObject(result);
            return result;
        }

        protected override void AcceptNewObject(object obj)
        {
            if (obj != null && !objects.Contains(obj))
            {
                objects.Add(obj);
                newObjects.Add(obj);
            }

            base.AcceptNewObject(obj);
        }

        /// <summary>The kept objects of the type that fit the criteria.</summary>
        public override IList GetObjects(Type type, CriteriaOperator criteria)
        {
            var evaluator = ReferenceEquals(criteria, null) ? null : GetExpressionEvaluator(type, criteria);
            return objects.Where(o => type.IsInstanceOfType(o) && !deletedObjects.Contains(o) && (evaluator == null || evaluator.Fit(o))).ToList();
        }

        public override object FindObject(Type type, CriteriaOperator criteria) => GetObjects(type, criteria).Cast<object>().FirstOrDefault();

        public override object GetObjectByKey(Type type, object key)
        {
            return objects.FirstOrDefault(o => type.IsInstanceOfType(o) && !deletedObjects.Contains(o) && Equals(GetKeyValue(o), key));
        }

        public override object GetObject(object obj)
        {
            if (obj == null || objects.Contains(obj))
            {
                return obj;
            }

            var key = GetKeyValue(obj);
            return key == null ? null : GetObjectByKey(obj.GetType(), key);
        }

        public override bool Contains(object obj) => obj != null && objects.Contains(obj);

        public override bool IsNewObject(object obj) => obj != null && newObjects.Contains(obj);

        public override bool IsDeletedObject(object obj) => obj != null && deletedObjects.Contains(obj);

        /// <summary>Any class XPO does not store counts as known here.</summary>
        public override bool IsKnownType(Type type)
        {
            var typeInfo = type == null ? null : TypesInfo.FindTypeInfo(type);
            return typeInfo != null && !typeInfo.IsPersistent && !typeInfo.IsValueType && typeInfo.Type != typeof(string);
        }

        public override void Delete(object obj)
        {
            if (obj is IEnumerable list && !(obj is string))
            {
                foreach (var item in list.Cast<object>().ToList())
                {
                    Delete(item);
                }

                return;
            }

            if (obj != null && !deletedObjects.Contains(obj))
            {
                deletedObjects.Add(obj);
                SetModified(obj);
            }
        }

        public override IObjectSpace CreateNestedObjectSpace()
        {
            throw new NotSupportedException("A non-persistent object space has no nested object spaces.");
        }

        /// <summary>Tells the changed objects they are being saved; deleted objects leave the space.</summary>
        protected override void DoCommit()
        {
            foreach (var entity in ModifiedObjects.OfType<IXafEntityObject>().Where(o => !deletedObjects.Contains(o)))
            {
                entity.OnSaving();
            }

            foreach (var deleted in deletedObjects)
            {
                objects.Remove(deleted);
            }

            deletedObjects.Clear();
            newObjects.Clear();
        }

        /// <summary>New objects leave the space and deleted ones come back.</summary>
        protected override void DoRollback()
        {
            foreach (var created in newObjects)
            {
                objects.Remove(created);
            }

            newObjects.Clear();
            deletedObjects.Clear();
        }

        protected override void DoReload()
        {
            objects.Clear();
            newObjects.Clear();
            deletedObjects.Clear();
        }
    }
}

namespace DevExpress.ExpressApp
{
    /// <summary>Creates object spaces of non-persistent objects.</summary>
    public class NonPersistentObjectSpaceProvider : IObjectSpaceProvider
    {
        public NonPersistentObjectSpaceProvider(ITypesInfo typesInfo, NonPersistentTypeInfoSource typeInfoSource)
        {
            TypesInfo = typesInfo ?? XafTypesInfo.Instance;
            TypeInfoSource = typeInfoSource;
        }

        public ITypesInfo TypesInfo { get; }

        public NonPersistentTypeInfoSource TypeInfoSource { get; }

        public string ConnectionString => null;

        public Type ModuleInfoType => null;

        public virtual IObjectSpace CreateObjectSpace() => new NonPersistentObjectSpace(TypesInfo);

        public IObjectSpace CreateUpdatingObjectSpace(bool allowUpdateSchema) => CreateObjectSpace();

        /// <summary>Non-persistent objects have no schema.</summary>
        public void UpdateSchema()
        {
        }
    }
}

namespace DevExpress.ExpressApp
{
    /// <summary>The stored differences of a user's application model, by context.</summary>
    public interface IModelDifference
    {
        /// <summary>The user's id; empty for the shared differences.</summary>
        string UserId { get; set; }

        string ContextId { get; set; }

        IList<IModelDifferenceAspect> Aspects { get; }
    }

    /// <summary>The model differences of one language (aspect) as XML.</summary>
    public interface IModelDifferenceAspect
    {
        /// <summary>The language of the differences; empty for the default one.</summary>
        string Name { get; set; }

        string Xml { get; set; }

        IModelDifference Owner { get; set; }
    }
}
