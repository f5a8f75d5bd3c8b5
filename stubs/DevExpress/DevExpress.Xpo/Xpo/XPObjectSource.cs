// Stands in for DevExpress.Xpo.XPObjectSource (a data source of persistent objects for reports), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.Helpers;

namespace DevExpress.Xpo
{
    /// <summary>A property of the objects an <see cref="XPObjectSource"/> returns.</summary>
    public class XPObjectSourceProperty
    {
        public XPObjectSourceProperty() { }

        public XPObjectSourceProperty(string name, CriteriaOperator property)
        {
            Name = name;
            Property = property;
        }

        public string Name { get; set; }
        public CriteriaOperator Property { get; set; }
    }

    /// <summary>
    /// Returns the objects of a class that fit a filter, in a session its consumer hands over through
    /// <see cref="ResolveSession"/> and takes back through <see cref="DismissSession"/>.
    /// </summary>
    public class XPObjectSource : Component, IListSource
    {
        public Type EntityType { get; set; }

        public string EntityTypeName { get; set; }

        public CriteriaOperator Filter { get; set; }

        public CriteriaOperator GroupFilter { get; set; }

        public List<XPObjectSourceProperty> Properties { get; } = new List<XPObjectSourceProperty>();

        /// <summary>The parameters (data access parameters) the filter refers to.</summary>
        public IList Parameters { get; } = new ArrayList();

        public event ResolveSessionEventHandler ResolveSession;

        public event ResolveSessionEventHandler DismissSession;

        bool IListSource.ContainsListCollection => false;

        /// <summary>Asks for a session, reads the objects that fit the filter and hands the session back.</summary>
        public IList GetList()
        {
            var args = new ResolveSessionEventArgs();
            ResolveSession?.Invoke(this, args);
            var session = args.Session?.Session ?? throw new InvalidOperationException("No session was provided for the object source.");
            try
            {
                var classInfo = EntityType != null ? session.GetClassInfo(EntityType) : session.Dictionary.QueryClassInfo(null, EntityTypeName);
                return session.QueryObjects(classInfo, Filter, null, 0, 0, false, false, false, null);
            }
            finally
            {
                DismissSession?.Invoke(this, args);
            }
        }
    }
}
