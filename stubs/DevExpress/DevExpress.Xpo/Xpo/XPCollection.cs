// Stands in for DevExpress.Xpo (XPBaseCollection, XPCollection, XPCollection<T>, ObjectsQuery), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;

namespace DevExpress.Xpo
{
    /// <summary>Options of a collection query beyond its criteria.</summary>
    public class CollectionCriteriaPatcher
    {
        public CollectionCriteriaPatcher(bool selectDeleted)
        {
            SelectDeleted = selectDeleted;
        }

        public bool SelectDeleted { get; }
    }

    /// <summary>Whether an editor bound to a collection may add and remove objects.</summary>
    [Flags]
    public enum CollectionBindingBehavior
    {
        AllowNone = 0,
        AllowNew = 1,
        AllowRemove = 2,
        AllowNewAndRemove = AllowNew | AllowRemove
    }

    /// <summary>One query of a session: class, criteria, sorting and paging.</summary>
    public class ObjectsQuery
    {
        public ObjectsQuery(XPClassInfo classInfo, CriteriaOperator criteria, SortingCollection sorting, int skipSelectedRecords, int topSelectedRecords, CollectionCriteriaPatcher collectionCriteriaPatcher, bool force)
        {
            ClassInfo = classInfo;
            Criteria = criteria;
            Sorting = sorting;
            SkipSelectedRecords = skipSelectedRecords;
            TopSelectedRecords = topSelectedRecords;
            CollectionCriteriaPatcher = collectionCriteriaPatcher;
            Force = force;
        }

        public ObjectsQuery(XPClassInfo classInfo, CriteriaOperator criteria, SortingCollection sorting, int topSelectedRecords, CollectionCriteriaPatcher collectionCriteriaPatcher, bool force)
            : this(classInfo, criteria, sorting, 0, topSelectedRecords, collectionCriteriaPatcher, force)
        {
        }

        public XPClassInfo ClassInfo { get; }
        public CriteriaOperator Criteria { get; }
        public SortingCollection Sorting { get; }
        public int SkipSelectedRecords { get; }
        public int TopSelectedRecords { get; }
        public CollectionCriteriaPatcher CollectionCriteriaPatcher { get; }
        public bool Force { get; }

        /// <summary>True when the query sees the session's unsaved changes.</summary>
        public bool InTransaction { get; set; }

        /// <summary>An extra in-memory test (the owner test of an association collection).</summary>
        internal Func<object, bool> Predicate { get; set; }
    }

    /// <summary>
    /// A lazily loaded list of persistent objects of a session: either a query (class, criteria, sorting) or the
    /// objects of an association (those whose reference points to the owner).
    /// </summary>
    public abstract partial class XPBaseCollection : IList, ISessionProvider, IXPClassInfoProvider, IDisposable
    {
        private readonly List<object> objects = new List<object>();
        private readonly XPMemberInfo associatedReference;
        private CriteriaOperator criteria;
        private bool loaded;

        protected XPBaseCollection(Session session, XPClassInfo objectClassInfo, CriteriaOperator criteria, SortProperty[] sortProperties)
        {
            Session = session ?? XpoDefault.GetSession();
            ObjectClassInfo = objectClassInfo;
            this.criteria = criteria;
            if (sortProperties != null && sortProperties.Length > 0)
            {
                Sorting = new SortingCollection(sortProperties);
            }
        }

        protected XPBaseCollection(Session session, object theOwner, XPMemberInfo refProperty)
            : this(session, refProperty?.CollectionElementType, null, null)
        {
            Owner = theOwner;
            CollectionMember = refProperty;
            associatedReference = refProperty?.GetAssociatedMember();
            manyToManyAlias = refProperty?.FindAttributeInfo(typeof(ManyToManyAliasAttribute)) as ManyToManyAliasAttribute;
            CriteriaEvaluationBehavior = PersistentCriteriaEvaluationBehavior.InTransaction;
        }

        private readonly ManyToManyAliasAttribute manyToManyAlias;

        /// <summary>The owner's link objects behind a many-to-many alias, and their reference to the objects of this collection.</summary>
        private (XPBaseCollection Links, XPMemberInfo Reference) AliasLinks()
        {
            var links = (XPBaseCollection)Session.GetClassInfo(Owner).GetMember(manyToManyAlias.OneToManyCollectionName).GetValue(Owner);
            return (links, links.ObjectClassInfo.GetMember(manyToManyAlias.ReferenceInTheIntermediateTableName));
        }

        public Session Session { get; }

        public XPClassInfo ObjectClassInfo { get; protected set; }

        XPClassInfo IXPClassInfoProvider.ClassInfo => ObjectClassInfo;

        XPDictionary IXPDictionaryProvider.Dictionary => Session.Dictionary;

        /// <summary>The owner of an association collection.</summary>
        public object Owner { get; }

        /// <summary>The collection member of the owner this collection stands for.</summary>
        public XPMemberInfo CollectionMember { get; }

        public CriteriaOperator Criteria
        {
            get => criteria;
            set
            {
                criteria = value;
                Reset();
            }
        }

        public string CriteriaString
        {
            get => criteria?.ToString();
            set => Criteria = CriteriaOperator.Parse(value ?? string.Empty);
        }

        /// <summary>An in-memory filter over the loaded objects.</summary>
        public CriteriaOperator Filter { get; set; }

        /// <summary>What a bound editor may do with the collection.</summary>
        public CollectionBindingBehavior BindingBehavior { get; set; } = CollectionBindingBehavior.AllowNewAndRemove;

        public SortingCollection Sorting { get; set; }

        public int TopReturnedObjects { get; set; }

        public int SkipReturnedObjects { get; set; }

        public bool LoadingEnabled { get; set; } = true;

        public bool SelectDeleted { get; set; }

        public bool DeleteObjectOnRemove { get; set; }

        public PersistentCriteriaEvaluationBehavior CriteriaEvaluationBehavior { get; set; } = PersistentCriteriaEvaluationBehavior.BeforeTransaction;

        public bool IsLoaded => loaded;

        private bool IsOneToManyAssociation => Owner != null && associatedReference != null && !associatedReference.IsCollection;

        #region loading

        /// <summary>The query that loads the collection; null when it is loaded or loading is off.</summary>
        protected ObjectsQuery BeginLoad()
        {
            if (loaded || ObjectClassInfo == null)
            {
                return null;
            }

            if (!LoadingEnabled)
            {
                loaded = true;
                return null;
            }

            // the owner test as criteria too, so that a SQL store reads only the owner's objects
            var ownerCriteria = IsOneToManyAssociation ? new BinaryOperator(new OperandProperty(associatedReference.Name), new OperandValue(Owner), BinaryOperatorType.Equal) : null;
            var query = new ObjectsQuery(ObjectClassInfo, CriteriaOperator.And(criteria, ownerCriteria), Sorting, SkipReturnedObjects, TopReturnedObjects, new CollectionCriteriaPatcher(SelectDeleted), false)
            {
                InTransaction = CriteriaEvaluationBehavior == PersistentCriteriaEvaluationBehavior.InTransaction
            };
            if (Owner != null)
            {
                if (IsOneToManyAssociation)
                {
                    var reference = associatedReference;
                    var owner = Owner;
                    query.Predicate = o => ReferenceEquals(reference.GetValue(o), owner);
                }
                else
                {
                    // many-to-many collections hold the objects added to them
                    query.Predicate = o => false;
                }
            }

            return query;
        }

        /// <summary>Takes the loaded objects (keeping objects added before loading).</summary>
        protected void EndLoad(ICollection loadedObjects)
        {
            if (manyToManyAlias != null && Owner != null)
            {
                // a many-to-many alias holds what the owner's link objects refer to
                var (links, reference) = AliasLinks();
                loadedObjects = links.Cast<object>().Select(reference.GetValue).Where(o => o != null).ToList();
            }

            var added = objects.ToList();
            objects.Clear();
            if (loadedObjects != null)
            {
                foreach (var obj in loadedObjects)
                {
                    if (!objects.Contains(obj))
                    {
                        objects.Add(obj);
                    }
                }
            }

            foreach (var obj in added)
            {
                if (!objects.Contains(obj))
                {
                    objects.Add(obj);
                }
            }

            loaded = true;
        }

        /// <summary>Loads the collection unless it is loaded.</summary>
        public virtual void Load()
        {
            var query = BeginLoad();
            if (query != null)
            {
                EndLoad(Session.GetObjects(query)[0]);
            }
        }

        /// <summary>Drops the loaded objects; the collection loads again on next use.</summary>
        public virtual void Reload()
        {
            Reset();
        }

        private void Reset()
        {
            if (Owner != null && associatedReference != null && associatedReference.IsCollection)
            {
                return;
            }

            objects.Clear();
            loaded = false;
        }

        private void EnsureLoaded()
        {
            if (!loaded)
            {
                Load();
                loaded = true;
            }
        }

        private IEnumerable<object> Visible
        {
            get
            {
                EnsureLoaded();
                IEnumerable<object> result = objects.Where(o => SelectDeleted || !(o is PersistentBase p) || !p.Invalidated);
                if (!ReferenceEquals(Filter, null))
                {
                    var evaluator = Session.CreateEvaluator(Filter);
                    result = result.Where(o => evaluator.Fit(o));
                }

                return result;
            }
        }

        #endregion

        #region association sync

        internal void OnAssociatedReferenceAdded(object obj)
        {
            if (loaded && !objects.Contains(obj))
            {
                objects.Add(obj);
            }
        }

        internal void OnAssociatedReferenceRemoved(object obj)
        {
            objects.Remove(obj);
        }

        public void BaseRemove(object obj) => objects.Remove(obj);

        public void BaseAdd(object obj)
        {
            EnsureLoaded();
            if (!objects.Contains(obj))
            {
                objects.Add(obj);
            }
        }

        #endregion

        #region list

        public int Count => Visible.Count();

        public object this[int index]
        {
            get => Visible.ElementAt(index);
            set => throw new NotSupportedException("Objects of a collection cannot be replaced by index.");
        }

        /// <summary>Adds an object; for an association its reference is set to the owner.</summary>
        public int Add(object newObject)
        {
            if (newObject == null)
            {
                throw new ArgumentNullException(nameof(newObject));
            }

            EnsureLoaded();
            if (manyToManyAlias != null && Owner != null && !objects.Contains(newObject))
            {
                var (links, reference) = AliasLinks();
                var link = links.ObjectClassInfo.CreateNewObject(Session);
                reference.SetValue(link, newObject);
                links.Add(link);
            }
            else if (Owner != null && associatedReference != null)
            {
                if (IsOneToManyAssociation)
                {
                    if (!ReferenceEquals(associatedReference.GetValue(newObject), Owner))
                    {
                        associatedReference.SetValue(newObject, Owner);
                    }
                }
                else if (associatedReference.GetValue(newObject) is XPBaseCollection otherSide)
                {
                    otherSide.BaseAdd(Owner);
                    MarkChanged(newObject);
                    MarkChanged(Owner);
                }
            }

            if (!objects.Contains(newObject))
            {
                objects.Add(newObject);
                OnCollectionChanged(XPCollectionChangedType.AfterAdd, newObject);
            }

            return objects.IndexOf(newObject);
        }

        private void MarkChanged(object obj)
        {
            if (Session.InTransaction && obj != null)
            {
                Session.Save(obj);
            }
        }

        public void AddRange(IEnumerable items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        /// <summary>Removes an object; for an association its reference is cleared.</summary>
        public void Remove(object theObject)
        {
            EnsureLoaded();
            if (!objects.Contains(theObject))
            {
                return;
            }

            objects.Remove(theObject);
            if (manyToManyAlias != null && Owner != null)
            {
                var (links, reference) = AliasLinks();
                foreach (var link in links.Cast<object>().Where(l => ReferenceEquals(reference.GetValue(l), theObject)).ToList())
                {
                    links.Remove(link);
                    Session.Delete(link);
                }
            }
            else if (Owner != null && associatedReference != null)
            {
                if (IsOneToManyAssociation)
                {
                    if (ReferenceEquals(associatedReference.GetValue(theObject), Owner))
                    {
                        associatedReference.SetValue(theObject, null);
                    }
                }
                else if (associatedReference.GetValue(theObject) is XPBaseCollection otherSide)
                {
                    otherSide.BaseRemove(Owner);
                    MarkChanged(theObject);
                    MarkChanged(Owner);
                }
            }

            if (DeleteObjectOnRemove)
            {
                Session.Delete(theObject);
            }

            OnCollectionChanged(XPCollectionChangedType.AfterRemove, theObject);
        }

        public bool Contains(object value) => Visible.Contains(value);

        public int IndexOf(object value) => Visible.ToList().IndexOf(value);

        public void Insert(int index, object value) => Add(value);

        public void RemoveAt(int index) => Remove(this[index]);

        public void Clear()
        {
            foreach (var obj in Visible.ToList())
            {
                Remove(obj);
            }
        }

        public bool IsReadOnly => false;

        public bool IsFixedSize => false;

        public bool IsSynchronized => false;

        public object SyncRoot => this;

        public void CopyTo(Array array, int index) => Visible.ToArray().CopyTo(array, index);

        public IEnumerator GetEnumerator() => Visible.ToList().GetEnumerator();

        #endregion

        public virtual void Dispose()
        {
        }

        public override string ToString() => $"{GetType().Name}<{ObjectClassInfo?.ClassType.Name}>";
    }

    /// <summary>A collection of persistent objects of a class given at run time.</summary>
    public class XPCollection : XPBaseCollection
    {
        public XPCollection(Session session, Type objectType) : this(session, objectType, null) { }

        public XPCollection(Session session, Type objectType, CriteriaOperator theCriteria, params SortProperty[] sortProperties)
            : base(session, (session ?? XpoDefault.GetSession()).GetClassInfo(objectType), theCriteria, sortProperties)
        {
        }

        public XPCollection(Session session, XPClassInfo objectClassInfo) : this(session, objectClassInfo, null) { }

        public XPCollection(Session session, XPClassInfo objectClassInfo, CriteriaOperator theCriteria, params SortProperty[] sortProperties)
            : base(session, objectClassInfo, theCriteria, sortProperties)
        {
        }

        public XPCollection(PersistentCriteriaEvaluationBehavior criteriaEvaluationBehavior, Session session, XPClassInfo objectClassInfo, CriteriaOperator condition, bool selectDeleted)
            : base(session, objectClassInfo, condition, null)
        {
            CriteriaEvaluationBehavior = criteriaEvaluationBehavior;
            SelectDeleted = selectDeleted;
        }

        public XPCollection(PersistentCriteriaEvaluationBehavior criteriaEvaluationBehavior, Session session, Type objectType, CriteriaOperator condition)
            : this(criteriaEvaluationBehavior, session, (session ?? XpoDefault.GetSession()).GetClassInfo(objectType), condition, false)
        {
        }

        public XPCollection(Session session, object theOwner, XPMemberInfo refProperty) : base(session, theOwner, refProperty)
        {
        }
    }

    /// <summary>A typed collection of persistent objects.</summary>
    public partial class XPCollection<T> : XPBaseCollection, IList<T>, IReadOnlyList<T>
    {
        public XPCollection() : this(XpoDefault.GetSession()) { }

        public XPCollection(Session session) : this(session, (CriteriaOperator)null) { }

        public XPCollection(Session session, bool loadingEnabled) : this(session)
        {
            LoadingEnabled = loadingEnabled;
        }

        public XPCollection(Session session, CriteriaOperator theCriteria, params SortProperty[] sortProperties)
            : base(session, (session ?? XpoDefault.GetSession()).GetClassInfo(typeof(T)), theCriteria, sortProperties)
        {
        }

        public XPCollection(PersistentCriteriaEvaluationBehavior criteriaEvaluationBehavior, Session session, CriteriaOperator condition)
            : this(session, condition)
        {
            CriteriaEvaluationBehavior = criteriaEvaluationBehavior;
        }

        public XPCollection(PersistentCriteriaEvaluationBehavior criteriaEvaluationBehavior, Session session, CriteriaOperator condition, bool selectDeleted)
            : this(session, condition)
        {
            CriteriaEvaluationBehavior = criteriaEvaluationBehavior;
            SelectDeleted = selectDeleted;
        }

        public XPCollection(Session session, object theOwner, XPMemberInfo refProperty) : base(session, theOwner, refProperty)
        {
        }

        public new T this[int index]
        {
            get => (T)base[index];
            set => base[index] = value;
        }

        public void Add(T newObject) => base.Add(newObject);

        public bool Remove(T theObject)
        {
            var contained = base.Contains(theObject);
            base.Remove(theObject);
            return contained;
        }

        public bool Contains(T item) => base.Contains(item);

        public int IndexOf(T item) => base.IndexOf(item);

        public void Insert(int index, T item) => base.Insert(index, item);

        public void CopyTo(T[] array, int arrayIndex) => base.CopyTo(array, arrayIndex);

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public new IEnumerator<T> GetEnumerator()
        {
            foreach (var item in (IEnumerable)this)
            {
                yield return (T)item;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => base.GetEnumerator();

        T IList<T>.this[int index]
        {
            get => this[index];
            set => this[index] = value;
        }
    }
}
