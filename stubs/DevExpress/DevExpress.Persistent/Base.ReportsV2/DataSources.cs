// Stands in for DevExpress.Persistent.Base.ReportsV2 (the data sources of XAF reports: a collection of objects of a
// type, or a view of their properties, read through an object space provider), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;

namespace DevExpress.Persistent.Base.ReportsV2
{
    /// <summary>Gives the object spaces the data sources of a report read their objects from.</summary>
    public interface IReportObjectSpaceProvider
    {
        IObjectSpace GetObjectSpace(Type type);

        IObjectSpace CreateObjectSpace(Type objectType);

        void DisposeObjectSpaces();
    }

    /// <summary>
    /// A data source of a report: the objects of <see cref="DataType"/> that fit <see cref="CriteriaString"/> (and the
    /// criteria a report's print setup adds), sorted by <see cref="Sorting"/>. It is a list of the objects it has read.
    /// </summary>
    public abstract class DataSourceBase : Component, IList
    {
        private Type dataType;
        private IList data;

        /// <summary>Whether report data sources may read their objects in the background (a process-wide setting).</summary>
        public static bool EnableAsyncLoading { get; set; }

        public string Name { get; set; }

        /// <summary>The full name of the type of the objects.</summary>
        public string ObjectTypeName { get; set; }

        /// <summary>The type of <see cref="ObjectTypeName"/>, found among the types the application knows; null when none is.</summary>
        public Type DataType
        {
            get => dataType ??= string.IsNullOrEmpty(ObjectTypeName) ? null : XafTypesInfo.Instance.FindTypeInfo(ObjectTypeName)?.Type;
            set
            {
                dataType = value;
                ObjectTypeName = value?.FullName;
            }
        }

        public string CriteriaString { get; set; }

        public SortingCollection Sorting { get; } = new SortingCollection();

        /// <summary>At most this many objects are read; 0 reads all.</summary>
        public int TopReturnedRecords { get; set; }

        /// <summary>Where the objects are read from; set by the report's print setup.</summary>
        public IReportObjectSpaceProvider ObjectSpaceProvider { get; set; }

        /// <summary>Criteria the print setup adds to <see cref="CriteriaString"/>.</summary>
        public CriteriaOperator AdditionalCriteria { get; set; }

        /// <summary>Reads the objects again.</summary>
        public void Refresh() => data = null;

        private IList Data => data ??= Load();

        private IList Load()
        {
            if (DataType == null || ObjectSpaceProvider == null)
            {
                return new object[0];
            }

            var objectSpace = ObjectSpaceProvider.GetObjectSpace(DataType);
            var criteria = CriteriaOperator.And(CriteriaOperator.Parse(CriteriaString ?? string.Empty), AdditionalCriteria);
            IEnumerable<object> objects = objectSpace.GetObjects(DataType, criteria).Cast<object>();
            IOrderedEnumerable<object> sorted = null;
            foreach (var sort in Sorting)
            {
                var evaluator = objectSpace.GetExpressionEvaluator(DataType, sort.Property);
                Func<object, object> key = o => evaluator.Evaluate(o);
                bool descending = sort.Direction == SortingDirection.Descending;
                sorted = sorted == null
                    ? (descending ? objects.OrderByDescending(key, Comparer<object>.Default) : objects.OrderBy(key, Comparer<object>.Default))
                    : (descending ? sorted.ThenByDescending(key, Comparer<object>.Default) : sorted.ThenBy(key, Comparer<object>.Default));
            }

            objects = sorted ?? objects;
            if (TopReturnedRecords > 0)
            {
                objects = objects.Take(TopReturnedRecords);
            }

            return Project(objectSpace, objects).ToList();
        }

        /// <summary>The rows the objects give.</summary>
        protected virtual IEnumerable<object> Project(IObjectSpace objectSpace, IEnumerable<object> objects) => objects;

        public int Count => Data.Count;

        public object this[int index]
        {
            get => Data[index];
            set => throw new NotSupportedException("The data source is read-only.");
        }

        public bool IsReadOnly => true;

        public bool IsFixedSize => true;

        bool ICollection.IsSynchronized => false;

        object ICollection.SyncRoot => this;

        public bool Contains(object value) => Data.Contains(value);

        public int IndexOf(object value) => Data.IndexOf(value);

        public void CopyTo(Array array, int index) => Data.CopyTo(array, index);

        public IEnumerator GetEnumerator() => Data.GetEnumerator();

        int IList.Add(object value) => throw new NotSupportedException("The data source is read-only.");

        void IList.Clear() => throw new NotSupportedException("The data source is read-only.");

        void IList.Insert(int index, object value) => throw new NotSupportedException("The data source is read-only.");

        void IList.Remove(object value) => throw new NotSupportedException("The data source is read-only.");

        void IList.RemoveAt(int index) => throw new NotSupportedException("The data source is read-only.");
    }

    /// <summary>The objects themselves.</summary>
    public class CollectionDataSource : DataSourceBase
    {
    }

    /// <summary>Rows of the values of <see cref="Properties"/>, each a dictionary of property name to value.</summary>
    public class ViewDataSource : DataSourceBase
    {
        public List<ViewProperty> Properties { get; } = new List<ViewProperty>();

        protected override IEnumerable<object> Project(IObjectSpace objectSpace, IEnumerable<object> objects)
        {
            var evaluators = Properties.Select(p => (p.Name, Evaluator: objectSpace.GetExpressionEvaluator(DataType, p.Property))).ToList();
            return objects.Select(o => (object)evaluators.ToDictionary(e => e.Name, e => e.Evaluator.Evaluate(o)));
        }
    }
}
