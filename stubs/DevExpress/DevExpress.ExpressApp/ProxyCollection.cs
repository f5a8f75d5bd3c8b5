// Stands in for DevExpress.ExpressApp.ProxyCollection, written from this project's callers (027's XafAction list reads
// the collection behind a proxy-mode property collection source): a list over another collection that it hands its
// changes on to, filtered by the source's criteria when it has any.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering.Helpers;

namespace DevExpress.ExpressApp
{
    public class ProxyCollection : IList
    {
        private readonly ExpressionEvaluator filter;

        public ProxyCollection(IEnumerable originalCollection, ExpressionEvaluator filter = null)
        {
            OriginalCollection = originalCollection;
            this.filter = filter;
        }

        /// <summary>The collection the proxy shows.</summary>
        public IEnumerable OriginalCollection { get; }

        private List<object> Items => (OriginalCollection ?? new object[0]).Cast<object>().Where(o => filter == null || filter.Fit(o)).ToList();

        private IList OriginalList => OriginalCollection as IList ?? throw new NotSupportedException("The original collection is read-only.");

        public object this[int index]
        {
            get => Items[index];
            set => OriginalList[OriginalList.IndexOf(Items[index])] = value;
        }

        public bool IsReadOnly => !(OriginalCollection is IList list) || list.IsReadOnly;

        public bool IsFixedSize => false;

        public int Count => Items.Count;

        public object SyncRoot => this;

        public bool IsSynchronized => false;

        public int Add(object value)
        {
            OriginalList.Add(value);
            return IndexOf(value);
        }

        public void Clear()
        {
            foreach (var item in Items)
            {
                OriginalList.Remove(item);
            }
        }

        public bool Contains(object value) => Items.Contains(value);

        public int IndexOf(object value) => Items.IndexOf(value);

        public void Insert(int index, object value) => OriginalList.Add(value);

        public void Remove(object value) => OriginalList.Remove(value);

        public void RemoveAt(int index) => Remove(this[index]);

        public void CopyTo(Array array, int index) => ((ICollection)Items).CopyTo(array, index);

        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }
}
