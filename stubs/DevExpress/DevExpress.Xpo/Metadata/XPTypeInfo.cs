// Stands in for DevExpress.Xpo.Metadata (XPTypeInfo, the attribute store of XPO metadata), written from this project's callers.
using System;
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

        public bool HasAttribute(Type attributeType) => FindAttributeInfo(attributeType) != null;

        public bool HasAttribute(string attributeName) => FindAttributeInfo(attributeName) != null;

        /// <summary>The attribute of the given type (or a subtype of it); null when there is none.</summary>
        public Attribute FindAttributeInfo(Type attributeType)
        {
            if (attributeType == null)
            {
                return null;
            }

            if (typedAttributes != null)
            {
                if (typedAttributes.TryGetValue(attributeType, out var exact))
                {
                    return exact;
                }

                foreach (var pair in typedAttributes)
                {
                    if (attributeType.IsAssignableFrom(pair.Key))
                    {
                        return pair.Value;
                    }
                }
            }

            if (attributes != null)
            {
                foreach (var attribute in attributes.Values)
                {
                    if (attributeType.IsInstanceOfType(attribute))
                    {
                        return attribute;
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
