// Stands in for DevExpress.XtraEditors.Filtering.WinFilterTreeNodeModelBase, written from this project's callers: the
// model of the filter editor's tree, which makes the properties it offers and shows a criteria as text.
using System;
using System.ComponentModel;
using DevExpress.Data.Filtering;

namespace DevExpress.XtraEditors.Filtering
{
    public abstract class WinFilterTreeNodeModelBase
    {
        /// <summary>A property of the filtered objects, named for display by <paramref name="displayName"/>.</summary>
        public virtual IBoundProperty CreateProperty(object dataSource, string dataMember, string displayName, bool isList, PropertyDescriptor property) =>
            new BoundProperty(dataMember, displayName, property?.PropertyType ?? typeof(object));

        /// <summary>The criteria in the criteria language.</summary>
        protected string ExpressionToString(CriteriaOperator criteria) => ReferenceEquals(criteria, null) ? string.Empty : criteria.ToString();

        private sealed class BoundProperty : IBoundProperty
        {
            public BoundProperty(string name, string displayName, Type type) { Name = name; DisplayName = displayName ?? name; Type = type; }
            public string Name { get; }
            public string DisplayName { get; }
            public Type Type { get; }
        }
    }
}
