// Stands in for DevExpress.Xpo.XPView (views: records of computed properties of persistent objects), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;

namespace DevExpress.Xpo
{
    /// <summary>A column of a view: a name and the expression computed for each record (or group).</summary>
    public class ViewProperty
    {
        public ViewProperty() { }

        public ViewProperty(string name, SortDirection sorting, CriteriaOperator property, bool group, bool fetch)
        {
            Name = name;
            Sorting = sorting;
            Property = property;
            Group = group;
            Fetch = fetch;
        }

        public ViewProperty(string name, SortDirection sorting, string property, bool group, bool fetch)
            : this(name, sorting, CriteriaOperator.Parse(property), group, fetch)
        {
        }

        public string Name { get; set; }
        public CriteriaOperator Property { get; set; }

        /// <summary>The property as criteria text.</summary>
        public string Expression
        {
            get => Property?.ToString();
            set => Property = CriteriaOperator.Parse(value);
        }

        public bool Group { get; set; }
        public bool Fetch { get; set; } = true;
        public SortDirection Sorting { get; set; }

        public override string ToString() => Name;
    }

    /// <summary>The columns of a view, by index or name.</summary>
    public class ViewPropertiesCollection : List<ViewProperty>
    {
        private readonly XPView view;

        public ViewPropertiesCollection(XPView view)
        {
            this.view = view;
        }

        /// <summary>The column with the name; null when there is none.</summary>
        public ViewProperty this[string name] => this.FirstOrDefault(p => p.Name == name);

        public new void Add(ViewProperty property)
        {
            base.Add(property);
            view?.Reset();
        }

        public void AddRange(params ViewProperty[] properties)
        {
            foreach (var property in properties)
            {
                Add(property);
            }
        }
    }

    /// <summary>One record of a view.</summary>
    public class ViewRecord : IEnumerable
    {
        private readonly object[] values;

        internal ViewRecord(XPView view, object[] values, object obj)
        {
            View = view;
            this.values = values;
            Object = obj;
        }

        public XPView View { get; }

        /// <summary>The object the record was computed from (null for grouped records).</summary>
        internal object Object { get; }

        public object this[int index] => values[index];

        public object this[string name]
        {
            get
            {
                var index = View.Properties.FindIndex(p => p.Name == name);
                if (index < 0)
                {
                    throw new ArgumentException($"The view has no property '{name}'.", nameof(name));
                }

                return values[index];
            }
        }

        public object this[CriteriaOperator property]
        {
            get
            {
                var index = View.Properties.FindIndex(p => Equals(p.Property, property));
                return index < 0 ? throw new ArgumentException($"The view has no property '{property}'.", nameof(property)) : values[index];
            }
        }

        public object[] GetRecordValues() => (object[])values.Clone();

        /// <summary>The persistent object of the record (for records that are not grouped).</summary>
        public object GetObject() => Object;

        public IEnumerator GetEnumerator() => values.GetEnumerator();
    }

    /// <summary>
    /// Records of chosen properties (expressions) of the objects of a class that fit the criteria; properties marked
    /// as group make records per group, the other properties of a grouped view are aggregates over the group.
    /// </summary>
    public class XPView : IBindingList, ITypedList, ISupportInitialize, ISessionProvider, IXPClassInfoProvider, Helpers.IObjectLayerProvider, IDataLayerProvider, IDisposable
    {
        private CriteriaOperator criteria;
        private CriteriaOperator groupCriteria;
        private List<ViewRecord> records;

        public XPView(Session session, Type objType) : this(session, (session ?? XpoDefault.GetSession()).GetClassInfo(objType))
        {
        }

        public XPView(Session session, XPClassInfo info)
        {
            Session = session ?? XpoDefault.GetSession();
            ObjectClassInfo = info ?? throw new ArgumentNullException(nameof(info));
            Properties = new ViewPropertiesCollection(this);
        }

        public XPView(Session session, Type objType, CriteriaOperatorCollection properties, CriteriaOperator criteria)
            : this(session, (session ?? XpoDefault.GetSession()).GetClassInfo(objType), properties, criteria)
        {
        }

        public XPView(Session session, XPClassInfo info, CriteriaOperatorCollection properties, CriteriaOperator criteria)
            : this(session, info)
        {
            if (properties != null)
            {
                foreach (var property in properties)
                {
                    AddProperty(property?.ToString(), property);
                }
            }

            this.criteria = criteria;
        }

        public XPView(Session session, XPClassInfo info, CriteriaOperatorCollection properties, CriteriaOperator criteria, CriteriaOperator groupCriteria)
            : this(session, info, properties, criteria)
        {
            this.groupCriteria = groupCriteria;
        }

        public XPView(Session session, XPClassInfo info, string properties, CriteriaOperator criteria)
            : this(session, info)
        {
            if (!string.IsNullOrWhiteSpace(properties))
            {
                foreach (var part in properties.Split(';'))
                {
                    if (!string.IsNullOrWhiteSpace(part))
                    {
                        AddProperty(part.Trim());
                    }
                }
            }

            this.criteria = criteria;
        }

        public XPView(Session session, Type objType, string properties, CriteriaOperator criteria)
            : this(session, (session ?? XpoDefault.GetSession()).GetClassInfo(objType), properties, criteria)
        {
        }

        public Session Session { get; }

        public XPClassInfo ObjectClassInfo { get; }

        public Type ObjectType => ObjectClassInfo.ClassType;

        public ViewPropertiesCollection Properties { get; }

        public CriteriaOperator Criteria
        {
            get => criteria;
            set
            {
                criteria = value;
                Reset();
            }
        }

        public CriteriaOperator GroupCriteria
        {
            get => groupCriteria;
            set
            {
                groupCriteria = value;
                Reset();
            }
        }

        public string CriteriaString
        {
            get => criteria?.ToString();
            set => Criteria = CriteriaOperator.Parse(value ?? string.Empty);
        }

        public string GroupCriteriaString
        {
            get => groupCriteria?.ToString();
            set => GroupCriteria = CriteriaOperator.Parse(value ?? string.Empty);
        }

        /// <summary>Whether grouping tells texts apart by case; the session's setting until set.</summary>
        public bool CaseSensitive
        {
            get => caseSensitive ?? Session.CaseSensitive;
            set => caseSensitive = value;
        }

        private bool? caseSensitive;

        public CriteriaOperator Filter { get; set; }

        public SortingCollection Sorting { get; set; } = new SortingCollection();

        public int TopReturnedRecords { get; set; }

        public int SkipReturnedRecords { get; set; }

        public bool SelectDeleted { get; set; }

        public bool IsLoaded => records != null;

        #region properties

        public ViewProperty AddProperty(string name) => AddProperty(name, CriteriaOperator.Parse(name));

        public ViewProperty AddProperty(string name, string property) => AddProperty(name, CriteriaOperator.Parse(property));

        public ViewProperty AddProperty(string name, CriteriaOperator property) => AddProperty(name, property, false, true, SortDirection.None);

        public ViewProperty AddProperty(string name, string property, bool group) => AddProperty(name, CriteriaOperator.Parse(property), group, true, SortDirection.None);

        public ViewProperty AddProperty(string name, CriteriaOperator property, bool group) => AddProperty(name, property, group, true, SortDirection.None);

        public ViewProperty AddProperty(string name, string property, bool group, bool fetch, SortDirection sorting)
            => AddProperty(name, CriteriaOperator.Parse(property), group, fetch, sorting);

        public ViewProperty AddProperty(string name, CriteriaOperator property, bool group, bool fetch, SortDirection sorting)
        {
            var viewProperty = new ViewProperty(name, sorting, property, group, fetch);
            Properties.Add(viewProperty);
            return viewProperty;
        }

        #endregion

        #region loading

        internal void Reset() => records = null;

        public void Reload() => Reset();

        private List<ViewRecord> Records => records ??= LoadRecords();

        private List<ViewRecord> LoadRecords()
        {
            // A top-level aggregate such as Sum(1) or Count() makes the view aggregate as well: without group
            // columns all matching objects form one group, so the view has exactly one record (as SQL without GROUP BY).
            var grouped = Properties.Any(p => p.Group || TopLevelAggregateFinder.Contains(p.Property));
            // a SQL store groups in its select; other stores (and views it cannot write) are grouped here
            var sqlGroups = grouped ? DB.Helpers.ObjectQueryTranslator.SelectGroups(Session, ObjectClassInfo, Properties, criteria, groupCriteria, SelectDeleted) : null;
            // Views without grouping, and grouped views the store does not select, load the whole
            // persistent objects here and compute each property in memory, unlike XPO, whose
            // XPView selects only the view's property values from the data store without loading
            // the objects.
            var objects = sqlGroups != null ? new List<object>() : Session.QueryObjects(ObjectClassInfo, criteria, grouped ? null : Sorting, 0, 0, SelectDeleted, false, false, null);
            var evaluators = Properties.Select(p => Session.CreateEvaluator(p.Property, ObjectClassInfo)).ToArray();
            List<ViewRecord> result;
            if (sqlGroups != null)
            {
                result = sqlGroups.Select(values => new ViewRecord(this, values, null)).ToList();
            }
            else if (grouped)
            {
                var groupIndexes = Properties.Select((p, i) => (p, i)).Where(x => x.p.Group).Select(x => x.i).ToArray();
                var comparer = new KeyComparer(CaseSensitive);
                result = new List<ViewRecord>();
                var groups = groupIndexes.Length == 0
                    ? new[] { objects }
                    : objects.GroupBy(o => groupIndexes.Select(i => evaluators[i].Evaluate(o)).ToArray(), comparer).Select(g => g.ToList());
                foreach (var members in groups)
                {
                    if (!ReferenceEquals(groupCriteria, null) && !IsTrue(Session.CreateEvaluator(groupCriteria, ObjectClassInfo).EvaluateOnObjects(members)))
                    {
                        continue;
                    }

                    var values = new object[Properties.Count];
                    for (var i = 0; i < values.Length; i++)
                    {
                        values[i] = Properties[i].Group ? evaluators[i].Evaluate(members[0]) : evaluators[i].EvaluateOnObjects(members);
                    }

                    result.Add(new ViewRecord(this, values, null));
                }
            }
            else
            {
                result = objects.Select(o => new ViewRecord(this, evaluators.Select(e => e.Evaluate(o)).ToArray(), o)).ToList();
            }

            if (!ReferenceEquals(Filter, null))
            {
                result = result.Where(r => r.Object == null || Session.FitObject(r.Object, Filter)).ToList();
            }

            result = SortRecords(result);
            IEnumerable<ViewRecord> cut = result;
            if (SkipReturnedRecords > 0)
            {
                cut = cut.Skip(SkipReturnedRecords);
            }

            if (TopReturnedRecords > 0)
            {
                cut = cut.Take(TopReturnedRecords);
            }

            return cut.ToList();
        }

        private List<ViewRecord> SortRecords(List<ViewRecord> list)
        {
            var sorted = Properties.Select((p, i) => (p, i)).Where(x => x.p.Sorting != SortDirection.None).ToList();
            if (sorted.Count == 0)
            {
                return list;
            }

            var comparer = new InMemoryDataStore.ValueComparer(Session.CaseSensitive);
            IOrderedEnumerable<ViewRecord> ordered = null;
            foreach (var (property, index) in sorted)
            {
                Func<ViewRecord, object> key = r => r[index] is PersistentBase p ? p.ClassInfo.GetId(p) : r[index];
                if (ordered == null)
                {
                    ordered = property.Sorting == SortDirection.Descending ? list.OrderByDescending(key, comparer) : list.OrderBy(key, comparer);
                }
                else
                {
                    ordered = property.Sorting == SortDirection.Descending ? ordered.ThenByDescending(key, comparer) : ordered.ThenBy(key, comparer);
                }
            }

            return ordered.ToList();
        }

        private static bool IsTrue(object value) => value is bool b && b;

        private sealed class KeyComparer : IEqualityComparer<object[]>
        {
            private readonly InMemoryDataStore.ValueComparer comparer;

            public KeyComparer(bool caseSensitive)
            {
                comparer = new InMemoryDataStore.ValueComparer(caseSensitive);
            }

            public bool Equals(object[] x, object[] y) => x.Length == y.Length && x.Zip(y, (a, b) => ReferenceEquals(a, b) || (!(a is PersistentBase) && !(b is PersistentBase) && comparer.Compare(a, b) == 0)).All(e => e);

            public int GetHashCode(object[] obj) => obj.Aggregate(17, (h, v) => h * 31 + (v is string s ? s.ToUpperInvariant().GetHashCode() : v is PersistentBase ? System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(v) : v == null ? 0 : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture).GetHashCode()));
        }

        #endregion

        #region list

        public int Count => Records.Count;

        public ViewRecord this[int index] => Records[index];

        object IList.this[int index]
        {
            get => Records[index];
            set => throw new NotSupportedException();
        }

        /// <summary>The records, as a snapshot (so the view may be changed while they are enumerated).</summary>
        public IEnumerator<ViewRecord> GetEnumerator() => Records.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        int IList.Add(object value) => throw new NotSupportedException();

        void IList.Clear() => throw new NotSupportedException();

        public bool Contains(object value) => Records.Contains(value as ViewRecord);

        public int IndexOf(object value) => Records.IndexOf(value as ViewRecord);

        void IList.Insert(int index, object value) => throw new NotSupportedException();

        void IList.Remove(object value) => throw new NotSupportedException();

        void IList.RemoveAt(int index) => throw new NotSupportedException();

        bool IList.IsReadOnly => true;

        bool IList.IsFixedSize => true;

        void ICollection.CopyTo(Array array, int index) => Records.ToArray().CopyTo(array, index);

        bool ICollection.IsSynchronized => false;

        object ICollection.SyncRoot => this;

        #endregion

        XPClassInfo IXPClassInfoProvider.ClassInfo => ObjectClassInfo;

        XPDictionary IXPDictionaryProvider.Dictionary => Session.Dictionary;

        IObjectLayer Helpers.IObjectLayerProvider.ObjectLayer => ((Helpers.IObjectLayerProvider)Session).ObjectLayer;

        IDataLayer IDataLayerProvider.DataLayer => Session.DataLayer;

        #region binding list (read-only, unsorted, not searchable)

        event ListChangedEventHandler IBindingList.ListChanged
        {
            add { }
            remove { }
        }

        bool IBindingList.AllowEdit => false;

        bool IBindingList.AllowNew => false;

        bool IBindingList.AllowRemove => false;

        bool IBindingList.IsSorted => false;

        ListSortDirection IBindingList.SortDirection => ListSortDirection.Ascending;

        PropertyDescriptor IBindingList.SortProperty => null;

        bool IBindingList.SupportsChangeNotification => false;

        bool IBindingList.SupportsSearching => false;

        bool IBindingList.SupportsSorting => false;

        void IBindingList.AddIndex(PropertyDescriptor property)
        {
        }

        void IBindingList.RemoveIndex(PropertyDescriptor property)
        {
        }

        object IBindingList.AddNew() => throw new NotSupportedException("A view is read-only.");

        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction) => throw new NotSupportedException("Sort a view through the sorting of its properties.");

        void IBindingList.RemoveSort() => throw new NotSupportedException("Sort a view through the sorting of its properties.");

        int IBindingList.Find(PropertyDescriptor property, object key) => throw new NotSupportedException("A view is not searchable.");

        /// <summary>A descriptor per view property, reading the record's value of it.</summary>
        PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors) =>
            new PropertyDescriptorCollection(Properties.Select(p => (PropertyDescriptor)new ViewRecordPropertyDescriptor(p.Name)).ToArray());

        string ITypedList.GetListName(PropertyDescriptor[] listAccessors) => ObjectClassInfo.FullName;

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }

        private sealed class ViewRecordPropertyDescriptor : PropertyDescriptor
        {
            public ViewRecordPropertyDescriptor(string name)
                : base(name, null)
            {
            }

            public override Type ComponentType => typeof(ViewRecord);

            public override bool IsReadOnly => true;

            public override Type PropertyType => typeof(object);

            public override bool CanResetValue(object component) => false;

            public override object GetValue(object component) => ((ViewRecord)component)[Name];

            public override void ResetValue(object component)
            {
            }

            public override void SetValue(object component, object value) => throw new NotSupportedException("A view is read-only.");

            public override bool ShouldSerializeValue(object component) => false;
        }

        #endregion

        public void Dispose()
        {
            records = null;
        }
    }

    /// <summary>Finds a top-level aggregate (<c>Count()</c>, <c>Sum(1)</c>) in a view property; those over a collection do not count.</summary>
    internal sealed class TopLevelAggregateFinder : DevExpress.Data.Filtering.Helpers.ClientCriteriaVisitorBase
    {
        private bool found;

        public static bool Contains(CriteriaOperator property)
        {
            var finder = new TopLevelAggregateFinder();
            finder.Process(property);
            return finder.found;
        }

        protected override CriteriaOperator Visit(AggregateOperand theOperand)
        {
            if (theOperand.IsTopLevel)
            {
                found = true;
            }

            return theOperand;
        }
    }
}
