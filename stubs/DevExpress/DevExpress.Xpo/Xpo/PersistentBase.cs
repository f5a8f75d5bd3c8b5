// Stands in for DevExpress.Xpo (PersistentBase, XPBaseObject and the other persistent base classes), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;

namespace DevExpress.Xpo
{
    /// <summary>An object XPO stores: it knows its session and class, reports changes and has the lifecycle hooks.</summary>
    public interface IXPSimpleObject : IXPClassInfoProvider, ISessionProvider
    {
    }

    /// <summary>A stored object with the lifecycle hooks the session calls.</summary>
    public interface IXPObject : IXPSimpleObject
    {
        void OnLoading();
        void OnLoaded();
        void OnSaving();
        void OnSaved();
        void OnDeleting();
        void OnDeleted();
    }

    /// <summary>
    /// Base of persistent objects. Member values live in the object's properties (or, for values set by name or
    /// dynamic members, in a store of its own). The session calls the lifecycle hooks; every change of a member made
    /// through <see cref="SetPropertyValue{T}(string, ref T, T)"/> passes through <see cref="OnChanged"/>.
    /// </summary>
    [NonPersistent]
    [MemberDesignTimeVisibility(false)]
    public abstract class PersistentBase : IXPObject, IDataLayerProvider, Helpers.IObjectLayerProvider, INotifyPropertyChanged
    {
        private readonly Session session;
        private XPClassInfo classInfo;
        private Dictionary<string, object> valueStore;
        private Dictionary<string, XPBaseCollection> collections;
        private int loadingCount;

        protected PersistentBase(Session session)
        {
            this.session = session ?? XpoDefault.GetSession();
            var loading = this.session.RegisterConstructed(this);
            if (!loading)
            {
                AfterConstruction();
            }
        }

        protected PersistentBase() : this(XpoDefault.GetSession())
        {
        }

        [Browsable(false)]
        [NonPersistent]
        public Session Session => session;

        [Browsable(false)]
        [NonPersistent]
        public XPClassInfo ClassInfo => classInfo ??= session.Dictionary.GetClassInfo(GetType());

        XPDictionary IXPDictionaryProvider.Dictionary => session.Dictionary;

        IDataLayer IDataLayerProvider.DataLayer => session.DataLayer;

        IObjectLayer Helpers.IObjectLayerProvider.ObjectLayer => ((Helpers.IObjectLayerProvider)session).ObjectLayer;

        /// <summary>True while the session fills the object with stored values.</summary>
        [Browsable(false)]
        [NonPersistent]
        public bool IsLoading => loadingCount > 0;

        /// <summary>True when the object is deleted in its session or marked deleted in the store.</summary>
        [Browsable(false)]
        [NonPersistent]
        public bool IsDeleted => session.IsObjectMarkedDeleted(this);

        /// <summary>True once the object's deletion is committed or its session is disposed.</summary>
        [Browsable(false)]
        [NonPersistent]
        public bool IsInvalidated => Invalidated || session.IsDisposedInternal;

        internal bool Invalidated { get; set; }

        public event ObjectChangeEventHandler Changed;

        public event PropertyChangedEventHandler PropertyChanged;

        internal void BeginLoading() => loadingCount++;

        internal void EndLoading() => loadingCount--;

        /// <summary>Called once for a new object (not for objects loaded from the store).</summary>
        public virtual void AfterConstruction()
        {
        }

        protected virtual void OnLoading()
        {
        }

        protected virtual void OnLoaded()
        {
        }

        protected virtual void OnSaving()
        {
        }

        protected virtual void OnSaved()
        {
        }

        protected virtual void OnDeleting()
        {
        }

        protected virtual void OnDeleted()
        {
        }

        void IXPObject.OnLoading() => OnLoading();
        void IXPObject.OnLoaded() => OnLoaded();
        void IXPObject.OnSaving() => OnSaving();
        void IXPObject.OnSaved() => OnSaved();
        void IXPObject.OnDeleting() => OnDeleting();
        void IXPObject.OnDeleted() => OnDeleted();

        /// <summary>Reports a changed member: the session records it (and keeps associations in step), then Changed and PropertyChanged are raised.</summary>
        protected virtual void OnChanged(string propertyName, object oldValue, object newValue)
        {
            if (IsLoading)
            {
                return;
            }

            session.OnObjectChanged(this, propertyName, oldValue, newValue);
            Changed?.Invoke(this, new ObjectChangeEventArgs(session, this, propertyName, oldValue, newValue));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Tells the property's listeners it changed, without recording a change in the session.</summary>
        protected void RaisePropertyChangedEvent(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected void OnChanged(string propertyName)
        {
            OnChanged(propertyName, null, null);
        }

        protected void OnChanged()
        {
            OnChanged(null, null, null);
        }

        /// <summary>Sets a member kept in a field; raises the change only when the value differs.</summary>
        protected bool SetPropertyValue<T>(string propertyName, ref T propertyValueHolder, T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(propertyValueHolder, newValue))
            {
                return false;
            }

            var oldValue = propertyValueHolder;
            propertyValueHolder = newValue;
            OnChanged(propertyName, oldValue, newValue);
            return true;
        }

        /// <summary>Sets a member kept in the object's own value store.</summary>
        protected bool SetPropertyValue<T>(string propertyName, T newValue)
        {
            valueStore ??= new Dictionary<string, object>();
            valueStore.TryGetValue(propertyName, out var old);
            if (Equals(old, newValue) && (old != null || valueStore.ContainsKey(propertyName)))
            {
                return false;
            }

            valueStore[propertyName] = newValue;
            OnChanged(propertyName, old, newValue);
            return true;
        }

        protected bool SetPropertyValue(string propertyName, object newValue) => SetPropertyValue<object>(propertyName, newValue);

        protected T GetPropertyValue<T>(string propertyName)
        {
            var value = GetPropertyValue(propertyName);
            return value is T typed ? typed : default;
        }

        protected object GetPropertyValue(string propertyName)
        {
            if (valueStore != null && valueStore.TryGetValue(propertyName, out var value))
            {
                return value;
            }

            return null;
        }

        /// <summary>The value of a delayed member. Members are read with their objects, so this is its value as read or set.</summary>
        protected T GetDelayedPropertyValue<T>(string propertyName) => GetPropertyValue<T>(propertyName);

        protected bool SetDelayedPropertyValue<T>(string propertyName, T newValue) => SetPropertyValue(propertyName, newValue);

        /// <summary>Value of the named member (property, dynamic or service member).</summary>
        public object GetMemberValue(string propertyName) => ClassInfo.GetMember(propertyName).GetValue(this);

        internal object GetCustomMemberValue(XPMemberInfo member)
        {
            return valueStore != null && valueStore.TryGetValue("\u0001" + member.Name, out var value) ? value : null;
        }

        internal void SetCustomMemberValue(XPMemberInfo member, object value)
        {
            valueStore ??= new Dictionary<string, object>();
            var key = "\u0001" + member.Name;
            valueStore.TryGetValue(key, out var old);
            if (Equals(old, value))
            {
                return;
            }

            valueStore[key] = value;
            if (!member.IsService)
            {
                OnChanged(member.Name, old, value);
            }
        }

        /// <summary>The collection of a collection member; created on first use.</summary>
        protected XPCollection<T> GetCollection<T>(string propertyName) where T : class
        {
            collections ??= new Dictionary<string, XPBaseCollection>();
            if (!collections.TryGetValue(propertyName, out var collection))
            {
                collection = CreateCollection<T>(ClassInfo.GetMember(propertyName));
                collections[propertyName] = collection;
            }

            return (XPCollection<T>)collection;
        }

        /// <summary>The collection of a collection member declared as a list.</summary>
        protected IList<T> GetList<T>(string propertyName) where T : class => GetCollection<T>(propertyName);

        protected XPCollection GetCollection(string propertyName)
        {
            collections ??= new Dictionary<string, XPBaseCollection>();
            if (!collections.TryGetValue(propertyName, out var collection))
            {
                collection = CreateCollection(ClassInfo.GetMember(propertyName));
                collections[propertyName] = collection;
            }

            return (XPCollection)collection;
        }

        protected virtual XPCollection<T> CreateCollection<T>(XPMemberInfo property) where T : class
        {
            return new XPCollection<T>(session, this, property);
        }

        protected virtual XPCollection CreateCollection(XPMemberInfo property)
        {
            return new XPCollection(session, this, property);
        }

        /// <summary>The association collection of the member when it is already created, else null.</summary>
        internal XPBaseCollection FindCreatedCollection(string propertyName)
        {
            return collections != null && collections.TryGetValue(propertyName, out var collection) ? collection : null;
        }

        internal IEnumerable<XPBaseCollection> CreatedCollections => collections?.Values ?? (IEnumerable<XPBaseCollection>)Array.Empty<XPBaseCollection>();

        /// <summary>Evaluates the expression of a [PersistentAlias] member.</summary>
        protected object EvaluateAlias(string memberName)
        {
            var member = ClassInfo.GetMember(memberName);
            var expression = member.AliasExpression;
            if (string.IsNullOrEmpty(expression))
            {
                throw new InvalidOperationException($"The member '{ClassInfo.FullName}.{memberName}' has no [PersistentAlias].");
            }

            return Evaluate(CriteriaOperator.Parse(expression));
        }

        public object Evaluate(CriteriaOperator expression) => session.EvaluateOnObject(this, expression);

        public object Evaluate(string expression) => Evaluate(CriteriaOperator.Parse(expression));

        public bool Fit(CriteriaOperator criteria) => session.FitObject(this, criteria);

        public bool Fit(string criteria) => Fit(CriteriaOperator.Parse(criteria));

        public void Save() => session.Save(this);

        public void Delete() => session.Delete(this);

        /// <summary>Reads the stored values again, dropping unsaved changes of the object.</summary>
        public void Reload() => session.Reload(this);
    }

    /// <summary>The usual base class of persistent objects.</summary>
    [NonPersistent]
    [MemberDesignTimeVisibility(false)]
    public abstract class XPBaseObject : PersistentBase, IEditableObject
    {
        protected XPBaseObject(Session session) : base(session)
        {
        }

        protected XPBaseObject() : base()
        {
        }

        void IEditableObject.BeginEdit() { }

        void IEditableObject.EndEdit() { }

        void IEditableObject.CancelEdit() { }
    }

    /// <summary>A persistent object whose deletion is deferred (GCRecord) and whose updates are locked optimistically.</summary>
    [NonPersistent]
    [MemberDesignTimeVisibility(false)]
    [DeferredDeletion(true)]
    [OptimisticLocking(true)]
    public abstract class XPCustomObject : XPBaseObject
    {
        protected XPCustomObject(Session session) : base(session)
        {
        }

        protected XPCustomObject() : base()
        {
        }
    }

    /// <summary>A persistent object with an auto-numbered integer key (OID).</summary>
    [NonPersistent]
    [MemberDesignTimeVisibility(false)]
    public abstract class XPObject : XPCustomObject
    {
        private int oid = -1;

        protected XPObject(Session session) : base(session)
        {
        }

        protected XPObject() : base()
        {
        }

        [Key(true)]
        [Persistent("OID")]
        public int Oid
        {
            get => oid;
            set => SetPropertyValue(nameof(Oid), ref oid, value);
        }
    }

    /// <summary>A persistent object without deferred deletion and without locking.</summary>
    [NonPersistent]
    [MemberDesignTimeVisibility(false)]
    [OptimisticLocking(false)]
    [DeferredDeletion(false)]
    public abstract class XPLiteObject : XPBaseObject
    {
        protected XPLiteObject(Session session) : base(session)
        {
        }

        protected XPLiteObject() : base()
        {
        }
    }

    /// <summary>
    /// Base of the link records of a many-to-many association. The in-memory store keeps many-to-many links in the
    /// collections of both ends, so no such record is ever built; callers test classes against this type to skip
    /// link tables when they walk the dictionary.
    /// </summary>
    [NonPersistent]
    [MemberDesignTimeVisibility(false)]
    public abstract class IntermediateObject : XPBaseObject
    {
        protected IntermediateObject(Session session) : base(session)
        {
        }
    }

    /// <summary>A record naming a persistent class; the ObjectType column of typed records refers to it.</summary>
    [OptimisticLocking(false)]
    [DeferredDeletion(false)]
    public sealed class XPObjectType : XPBaseObject, IXPOServiceClass
    {
        private int oid = -1;
        private string typeName;
        private string assemblyName;

        public XPObjectType(Session session) : base(session)
        {
        }

        public XPObjectType(Session session, string assemblyName, string typeName) : base(session)
        {
            this.assemblyName = assemblyName;
            this.typeName = typeName;
        }

        [Key(true)]
        [Persistent("OID")]
        public int Oid
        {
            get => oid;
            set => SetPropertyValue(nameof(Oid), ref oid, value);
        }

        [Size(254)]
        [Indexed(Unique = true)]
        public string TypeName
        {
            get => typeName;
            set => SetPropertyValue(nameof(TypeName), ref typeName, value);
        }

        [Size(254)]
        public string AssemblyName
        {
            get => assemblyName;
            set => SetPropertyValue(nameof(AssemblyName), ref assemblyName, value);
        }

        /// <summary>The class the record names, among the loaded assemblies; null when none of them holds it.</summary>
        public Type SystemType => DevExpress.Xpo.Metadata.XPDictionary.FindType(AssemblyName, TypeName);

        public override string ToString() => TypeName;
    }
}
