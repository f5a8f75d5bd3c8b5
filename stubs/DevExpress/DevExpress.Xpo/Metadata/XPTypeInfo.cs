// Stands in for DevExpress.Xpo.Metadata (XPTypeInfo, the attribute store of XPO metadata), written from this project's callers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Xpo.Metadata
{
    /// <summary>
    /// Common base of class and member metadata: holds the attributes of the described class or member.
    /// The two dictionaries are read and extended by the project through reflection (by these field names),
    /// so every lookup goes through them.
    /// </summary>
    public abstract class XPTypeInfo
    {
        // Keyed by attribute type name ("SizeAttribute"); read/written by the project's model builder.
        private Dictionary<string, Attribute> attributes;
        // Keyed by attribute type; read/written by the project's model builder.
        private Dictionary<Type, Attribute> typedAttributes;
        // Attributes that may occur more than once keep every instance here as well.
        private readonly List<Attribute> allAttributes = new List<Attribute>();

        protected XPTypeInfo()
        {
        }

        /// <summary>Adds the reflected attributes of the described class or member.</summary>
        protected void InitAttributes(IEnumerable<Attribute> reflected)
        {
            foreach (var attribute in reflected)
            {
                AddAttributeCore(attribute);
            }
        }

        private void AddAttributeCore(Attribute attribute)
        {
            if (attribute == null)
            {
                return;
            }

            attributes ??= new Dictionary<string, Attribute>();
            typedAttributes ??= new Dictionary<Type, Attribute>();
            var type = attribute.GetType();
            attributes[type.Name] = attribute;
            typedAttributes[type] = attribute;
            allAttributes.Add(attribute);
        }

        /// <summary>Adds an attribute; a later attribute of the same type replaces the earlier one in lookups.</summary>
        public virtual void AddAttribute(Attribute attribute)
        {
            AddAttributeCore(attribute);
        }

        /// <summary>All attributes: the ones added by reflection or <see cref="AddAttribute"/>, and any placed in the stores directly.</summary>
        public Attribute[] Attributes
        {
            get
            {
                var result = new List<Attribute>(allAttributes);
                if (typedAttributes != null)
                {
                    foreach (var attribute in typedAttributes.Values)
                    {
                        if (!result.Contains(attribute))
                        {
                            result.Add(attribute);
                        }
                    }
                }

                if (attributes != null)
                {
                    foreach (var attribute in attributes.Values)
                    {
                        if (!result.Contains(attribute))
                        {
                            result.Add(attribute);
                        }
                    }
                }

                return result.ToArray();
            }
        }

        /// <summary>Changes whenever an attribute is added, also when the stores are written directly.</summary>
        internal (object, int, object, int, int) AttributeState => (attributes, attributes?.Count ?? 0, typedAttributes, typedAttributes?.Count ?? 0, allAttributes.Count);

        public bool HasAttribute(Type attributeType) => FindAttributeInfo(attributeType) != null;

        public bool HasAttribute(string attributeName) => FindAttributeInfo(attributeName) != null;

        /// <summary>The attribute of the given type (or a subtype of it); null when there is none.</summary>
        public Attribute FindAttributeInfo(Type attributeType)
        {
            if (attributeType == null)
            {
                return null;
            }

            if (typedAttributes != null && typedAttributes.TryGetValue(attributeType, out var exact))
            {
                return exact;
            }

            // where the search over the stores ended is kept until an attribute is added
            var state = AttributeState;
            var searched = searches;
            if (searched == null || !searched.Item1.Equals(state))
            {
                searched = Tuple.Create(state, new ConcurrentDictionary<Type, object>());
                searches = searched;
            }

            var place = searched.Item2.GetOrAdd(attributeType, Search);
            if (place is Type typedKey && typedAttributes != null && typedAttributes.TryGetValue(typedKey, out var typed))
            {
                return typed;
            }

            if (place is string name && attributes != null && attributes.TryGetValue(name, out var named) && attributeType.IsInstanceOfType(named))
            {
                return named;
            }

            return place == null ? null : Search(attributeType) switch
            {
                Type k => typedAttributes[k],
                string n => attributes[n],
                _ => null,
            };
        }

        private Tuple<(object, int, object, int, int), ConcurrentDictionary<Type, object>> searches;

        // the key of the store entry that holds an attribute of the type (or a subtype of it); null when none does
        private object Search(Type attributeType)
        {
            if (typedAttributes != null)
            {
                foreach (var pair in typedAttributes)
                {
                    if (attributeType.IsAssignableFrom(pair.Key))
                    {
                        return pair.Key;
                    }
                }
            }

            if (attributes != null)
            {
                foreach (var pair in attributes)
                {
                    if (attributeType.IsInstanceOfType(pair.Value))
                    {
                        return pair.Key;
                    }
                }
            }

            return null;
        }

        /// <summary>The attribute with the given type name, with or without the "Attribute" suffix.</summary>
        public Attribute FindAttributeInfo(string attributeName)
        {
            if (attributes == null || string.IsNullOrEmpty(attributeName))
            {
                return null;
            }

            if (attributes.TryGetValue(attributeName, out var found) || attributes.TryGetValue(attributeName + "Attribute", out found))
            {
                return found;
            }

            return null;
        }

        /// <summary>Like <see cref="FindAttributeInfo(Type)"/> but throws when the attribute is missing.</summary>
        public Attribute GetAttributeInfo(Type attributeType)
        {
            return FindAttributeInfo(attributeType) ?? throw new InvalidOperationException($"Attribute '{attributeType?.Name}' is not found on '{this}'.");
        }

        /// <summary>Every attribute of the given type, including repeated ones.</summary>
        public IEnumerable<Attribute> FindAttributes(Type attributeType) => Attributes.Where(attributeType.IsInstanceOfType);
    }
}
