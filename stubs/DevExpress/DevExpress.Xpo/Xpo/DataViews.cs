// Stands in for DevExpress.Xpo's data views (XpoDataView and its records, XPServerCollectionSource), written from this
// project's callers: a data view is a list of records of member values of objects of a type, a record knows the type of
// its object and its values by member name.
using System;
using System.Collections.Generic;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpo
{
    /// <summary>The member values of one object of a data view.</summary>
    public class XpoDataViewRecord
    {
        private readonly IDictionary<string, object> values;

        public XpoDataViewRecord(Type objectType, IDictionary<string, object> values)
        {
            ObjectType = objectType;
            this.values = values ?? new Dictionary<string, object>();
        }

        public Type ObjectType { get; }

        public bool ContainsMember(string memberName) => memberName != null && values.ContainsKey(memberName);

        public object this[string memberName] => values.TryGetValue(memberName, out var value) ? value : null;
    }

    /// <summary>Records of member values of the objects of a type.</summary>
    public class XpoDataView : List<XpoDataViewRecord>
    {
        public XpoDataView(Type objectType)
        {
            ObjectType = objectType;
        }

        public Type ObjectType { get; }
    }

    /// <summary>The objects of a type a session reads page by page, as a list editor asks for them.</summary>
    public class XPServerCollectionSource
    {
        public XPServerCollectionSource(Session session, Type objectType, CriteriaOperator fixedFilterCriteria = null)
        {
            Session = session;
            ObjectType = objectType;
            FixedFilterCriteria = fixedFilterCriteria;
        }

        public Session Session { get; }

        public Type ObjectType { get; }

        public CriteriaOperator FixedFilterCriteria { get; set; }
    }
}
