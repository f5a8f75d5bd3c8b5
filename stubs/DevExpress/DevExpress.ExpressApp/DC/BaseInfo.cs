// Stands in for DevExpress.ExpressApp.DC.BaseInfo (the attribute and extender store of XAF type and member infos),
// written from this project's callers. The project's model builder appends attributes to the private lists
// "allAttributes" and "ownAttributes" by reflection, so both exist, are never null and are read live.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.ExpressApp.DC
{
    public abstract class BaseInfo : IBaseInfo
    {
        private readonly object sync = new object();

        /// <summary>Every attribute of the type or member, inherited ones included.</summary>
        private List<Attribute> allAttributes = new List<Attribute>();

        /// <summary>The attributes declared on the type or member itself.</summary>
        private List<Attribute> ownAttributes = new List<Attribute>();

        private readonly Dictionary<Type, object> extenders = new Dictionary<Type, object>();

        protected BaseInfo()
        {
        }

        /// <summary>Sets the attributes read from reflection (or from XPO metadata).</summary>
        protected void InitAttributes(IEnumerable<Attribute> all, IEnumerable<Attribute> own)
        {
            lock (sync)
            {
                allAttributes.Clear();
                allAttributes.AddRange(all ?? Enumerable.Empty<Attribute>());
                ownAttributes.Clear();
                ownAttributes.AddRange(own ?? Enumerable.Empty<Attribute>());
            }
        }

        public IEnumerable<Attribute> Attributes
        {
            get
            {
                lock (sync)
                {
                    return allAttributes.ToArray();
                }
            }
        }

        protected Attribute[] OwnAttributes
        {
            get
            {
                lock (sync)
                {
                    return ownAttributes.ToArray();
                }
            }
        }

        public virtual void AddAttribute(Attribute attribute)
        {
            if (attribute == null)
            {
                throw new ArgumentNullException(nameof(attribute));
            }

            lock (sync)
            {
                allAttributes.Add(attribute);
                ownAttributes.Add(attribute);
            }
        }

        public T FindAttribute<T>() where T : Attribute => FindAttribute<T>(true);

        public T FindAttribute<T>(bool recursive) where T : Attribute
        {
            return FindAttributes<T>(recursive).FirstOrDefault();
        }

        public IEnumerable<T> FindAttributes<T>() where T : Attribute => FindAttributes<T>(true);

        public IEnumerable<T> FindAttributes<T>(bool recursive) where T : Attribute
        {
            return (recursive ? Attributes : OwnAttributes).OfType<T>();
        }

        public T GetExtender<T>() where T : class
        {
            lock (sync)
            {
                return extenders.TryGetValue(typeof(T), out var extender) ? (T)extender : null;
            }
        }

        public void AddExtender<T>(T extender) where T : class
        {
            lock (sync)
            {
                extenders[typeof(T)] = extender;
            }
        }
    }
}
