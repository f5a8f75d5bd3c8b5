// Stands in for DevExpress.Xpo (the change notification of XPBaseCollection: CollectionChanged with
// XPCollectionChangedEventArgs, its IBindingList face; XPCollection<T> over another collection; PreFetch;
// the IsInstanceOfType criteria function), written from this project's callers.
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpo
{
    /// <summary>What happened to a collection.</summary>
    public enum XPCollectionChangedType
    {
        AfterAdd,
        AfterRemove
    }

    /// <summary>The object added to or removed from a collection.</summary>
    public class XPCollectionChangedEventArgs : EventArgs
    {
        public XPCollectionChangedEventArgs(XPCollectionChangedType collectionChangedType, object changedObject)
        {
            CollectionChangedType = collectionChangedType;
            ChangedObject = changedObject;
        }

        public XPCollectionChangedType CollectionChangedType { get; }

        public object ChangedObject { get; }
    }

    public delegate void XPCollectionChangedEventHandler(object sender, XPCollectionChangedEventArgs e);

    public abstract partial class XPBaseCollection : IBindingList
    {
        /// <summary>Raised after an object was added to or removed from the collection.</summary>
        public event XPCollectionChangedEventHandler CollectionChanged;

        private ListChangedEventHandler listChanged;

        private void OnCollectionChanged(XPCollectionChangedType changedType, object changedObject)
        {
            if (ChangedEventsSuspended())
            {
                return;
            }

            CollectionChanged?.Invoke(this, new XPCollectionChangedEventArgs(changedType, changedObject));
            listChanged?.Invoke(this, new ListChangedEventArgs(changedType == XPCollectionChangedType.AfterAdd ? ListChangedType.ItemAdded : ListChangedType.ItemDeleted, -1));
        }

        /// <summary>Loads the given members (references and collections) of the collection's objects ahead.</summary>
        public void PreFetch(params string[] propertyPaths)
        {
            Session.PreFetch(ObjectClassInfo, this, propertyPaths);
        }

        event ListChangedEventHandler IBindingList.ListChanged
        {
            add => listChanged += value;
            remove => listChanged -= value;
        }

        bool IBindingList.AllowNew => (BindingBehavior & CollectionBindingBehavior.AllowNew) != 0;

        bool IBindingList.AllowEdit => true;

        bool IBindingList.AllowRemove => (BindingBehavior & CollectionBindingBehavior.AllowRemove) != 0;

        bool IBindingList.SupportsChangeNotification => true;

        bool IBindingList.SupportsSearching => false;

        bool IBindingList.SupportsSorting => false;

        bool IBindingList.IsSorted => Sorting != null && Sorting.Count > 0;

        PropertyDescriptor IBindingList.SortProperty => null;

        ListSortDirection IBindingList.SortDirection => ListSortDirection.Ascending;

        object IBindingList.AddNew()
        {
            var newObject = ObjectClassInfo.CreateNewObject(Session);
            Add(newObject);
            return newObject;
        }

        void IBindingList.AddIndex(PropertyDescriptor property)
        {
        }

        void IBindingList.RemoveIndex(PropertyDescriptor property)
        {
        }

        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction) => throw new NotSupportedException();

        void IBindingList.RemoveSort() => throw new NotSupportedException();

        int IBindingList.Find(PropertyDescriptor property, object key) => throw new NotSupportedException();
    }

    public partial class XPCollection<T>
    {
        /// <summary>A collection holding the objects of another collection.</summary>
        public XPCollection(XPBaseCollection originalCollection)
            : this(originalCollection, null)
        {
        }

        /// <summary>
        /// A collection holding the objects of another collection that fit the filter. It is not tied to the
        /// original: objects added to or removed from it later are not added to or removed from the original.
        /// </summary>
        public XPCollection(XPBaseCollection originalCollection, CriteriaOperator filter)
            : this(originalCollection.Session, false)
        {
            IsInstanceOfTypeFunction.Register();
            foreach (var obj in originalCollection.Cast<object>().Where(o => ReferenceEquals(filter, null) || Session.FitObject(o, filter)).ToList())
            {
                BaseAdd(obj);
            }
        }
    }

    /// <summary>The criteria function IsInstanceOfType(object, typeFullName): whether the object is of that class or a subclass.</summary>
    internal sealed class IsInstanceOfTypeFunction : ICustomFunctionOperator
    {
        public const string FunctionName = "IsInstanceOfType";

        public static void Register()
        {
            if (CriteriaOperator.GetCustomFunction(FunctionName) == null)
            {
                CriteriaOperator.RegisterCustomFunction(new IsInstanceOfTypeFunction());
            }
        }

        public string Name => FunctionName;

        public Type ResultType(params Type[] operands) => typeof(bool);

        public object Evaluate(params object[] operands)
        {
            if (operands.Length != 2 || operands[0] == null || !(operands[1] is string typeName))
            {
                return false;
            }

            for (var type = operands[0].GetType(); type != null; type = type.BaseType)
            {
                if (type.FullName == typeName)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
