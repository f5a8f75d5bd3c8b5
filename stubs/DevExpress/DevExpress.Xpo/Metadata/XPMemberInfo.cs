// Stands in for DevExpress.Xpo.Metadata (XPMemberInfo, ReflectionMemberInfo, custom members), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExpress.Xpo.DB;

namespace DevExpress.Xpo.Metadata
{
    /// <summary>Reads and writes one member of an object; the project installs its own accessors.</summary>
    public interface IFieldAccessor
    {
        object GetValue(object theObject);
        void SetValue(object theObject, object value);
    }

    /// <summary>Metadata of one member of a class: its type, mapping to a column, association and value access.</summary>
    public abstract class XPMemberInfo : XPTypeInfo
    {
        private bool? isPersistent;
        private XPClassInfo referenceType;
        private bool referenceTypeResolved;
        private XPClassInfo collectionElementType;
        private bool collectionElementTypeResolved;

        protected XPMemberInfo(XPClassInfo owner, string name, Type memberType, IEnumerable<Attribute> attributes)
        {
            Owner = owner;
            Name = name;
            MemberType = memberType;
            InitAttributes(attributes ?? Enumerable.Empty<Attribute>());
        }

        public XPClassInfo Owner { get; }
        public string Name { get; }
        public Type MemberType { get; }

        public virtual bool IsPublic => true;
        public abstract bool IsReadOnly { get; }

        /// <summary>True for the members XPO adds by itself (GCRecord, OptimisticLockField, ObjectType).</summary>
        public virtual bool IsService => false;

        /// <summary>True for members created at run time through <see cref="XPClassInfo.CreateMember(string, Type, Attribute[])"/>.</summary>
        public virtual bool IsDynamic => false;

        public bool IsKey => HasAttribute(typeof(KeyAttribute));

        public bool IsAutoGenerate => FindAttributeInfo(typeof(KeyAttribute)) is KeyAttribute key && key.AutoGenerate;

        public bool IsAliased => HasAttribute(typeof(PersistentAliasAttribute));

        public string AliasExpression => (FindAttributeInfo(typeof(PersistentAliasAttribute)) as PersistentAliasAttribute)?.AliasExpression;

        /// <summary>The member's display name attribute; else its name.</summary>
        public string DisplayName => (FindAttributeInfo(typeof(DisplayNameAttribute)) as DisplayNameAttribute)?.DisplayName ?? Name;

        public bool IsAssociation => HasAttribute(typeof(AssociationAttribute));

        public string AssociationName => (FindAttributeInfo(typeof(AssociationAttribute)) as AssociationAttribute)?.Name;

        /// <summary>True when the member holds a collection of persistent objects.</summary>
        public bool IsCollection
        {
            get
            {
                if (MemberType == null)
                {
                    return false;
                }

                if (typeof(XPBaseCollection).IsAssignableFrom(MemberType))
                {
                    return true;
                }

                return IsAssociation && MemberType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(MemberType) && ReferenceType == null;
            }
        }

        public bool IsAssociationList => IsCollection && IsAssociation;

        /// <summary>A collection member without an association (a plain list of persistent objects).</summary>
        public bool IsNonAssociationList => IsCollection && !IsAssociation;

        /// <summary>A member whose value is a persistent object, so it can be expanded to that object.</summary>
        public bool IsExpandableToPersistent => ReferenceType != null;

        public bool IsManyToMany => IsAssociationList && GetAssociatedMember() is XPMemberInfo other && other.IsAssociationList;

        public bool IsAggregated => HasAttribute(typeof(AggregatedAttribute));

        public bool IsDelayed => HasAttribute(typeof(DelayedAttribute));

        public bool IsNullable => MemberType != null && (!MemberType.IsValueType || Nullable.GetUnderlyingType(MemberType) != null);

        /// <summary>The persistent class a reference member points to; null for other members.</summary>
        public XPClassInfo ReferenceType
        {
            get
            {
                if (!referenceTypeResolved)
                {
                    referenceTypeResolved = true;
                    if (MemberType != null && MemberType.IsClass && MemberType != typeof(string) && !typeof(XPBaseCollection).IsAssignableFrom(MemberType))
                    {
                        referenceType = Owner.Dictionary.QueryClassInfo(MemberType);
                    }
                }

                return referenceType;
            }
        }

        /// <summary>The class of the elements of a collection member.</summary>
        public XPClassInfo CollectionElementType
        {
            get
            {
                if (!collectionElementTypeResolved)
                {
                    collectionElementTypeResolved = true;
                    var elementType = (FindAttributeInfo(typeof(AssociationAttribute)) as AssociationAttribute)?.ElementType ?? GetElementType(MemberType);
                    if (elementType != null)
                    {
                        collectionElementType = Owner.Dictionary.QueryClassInfo(elementType);
                    }
                }

                return collectionElementType;
            }
        }

        private static Type GetElementType(Type type)
        {
            if (type == null || type == typeof(string))
            {
                return null;
            }

            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(XPCollection<>))
                {
                    return t.GetGenericArguments()[0];
                }
            }

            var enumerable = type.GetInterfaces().Concat(type.IsInterface ? new[] { type } : Array.Empty<Type>())
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable?.GetGenericArguments()[0];
        }

        /// <summary>The member at the other end of the association (same association name), or null.</summary>
        public XPMemberInfo GetAssociatedMember()
        {
            var name = AssociationName;
            if (!IsAssociation)
            {
                return null;
            }

            var other = IsCollection ? CollectionElementType : ReferenceType;
            if (other == null)
            {
                return null;
            }

            return other.Members.FirstOrDefault(m => !ReferenceEquals(m, this) && m.IsAssociation && m.AssociationName == name
                && (IsCollection ? (m.ReferenceType != null && Owner.IsAssignableTo(m.ReferenceType) || m.IsCollection) : m.IsCollection));
        }

        public ValueConverter Converter => (FindAttributeInfo(typeof(ValueConverterAttribute)) as ValueConverterAttribute)?.Converter;

        /// <summary>The type of the stored value: the converter's storage type, the key type of a reference, or the member type.</summary>
        public Type StorageType
        {
            get
            {
                var converter = Converter;
                if (converter != null)
                {
                    return converter.StorageType;
                }

                if (ReferenceType != null && ReferenceType.KeyProperty != null && !ReferenceEquals(ReferenceType.KeyProperty, this))
                {
                    return ReferenceType.KeyProperty.StorageType;
                }

                return MemberType;
            }
        }

        /// <summary>Column name: the name given by [Persistent("...")], else the member name.</summary>
        public virtual string MappingField
        {
            get
            {
                var persistent = FindAttributeInfo(typeof(PersistentAttribute)) as PersistentAttribute;
                return string.IsNullOrEmpty(persistent?.MapTo) ? Name : persistent.MapTo;
            }
        }

        public int MappingFieldSize
        {
            get
            {
                if (FindAttributeInfo(typeof(SizeAttribute)) is SizeAttribute size)
                {
                    return size.Size;
                }

                return StorageType == typeof(string) ? SizeAttribute.DefaultStringMappingFieldSize : 0;
            }
        }

        public string MappingFieldDBTypeName => (FindAttributeInfo(typeof(DbTypeAttribute)) as DbTypeAttribute)?.DbColumnTypeName;

        public DBColumnType MappingFieldDBType => DBColumn.GetColumnType(StorageType);

        /// <summary>
        /// Stored members: keys, explicitly [Persistent] members, service members and writable members of storable
        /// types (simple values, persistent references, members with a value converter). Collections, aliases,
        /// read-only and [NonPersistent] members are not stored.
        /// </summary>
        public bool IsPersistent
        {
            get
            {
                if (isPersistent == null)
                {
                    isPersistent = ComputeIsPersistent();
                }

                return isPersistent.Value;
            }
        }

        protected virtual bool ComputeIsPersistent()
        {
            if (HasAttribute(typeof(NonPersistentAttribute)) || IsAliased || IsCollection)
            {
                return false;
            }

            if (IsKey || HasAttribute(typeof(PersistentAttribute)))
            {
                return true;
            }

            if (IsReadOnly)
            {
                return false;
            }

            return Converter != null || ReferenceType != null || IsStorableType(MemberType);
        }

        /// <summary>Simple value types the store keeps as they are.</summary>
        public static bool IsStorableType(Type type)
        {
            if (type == null)
            {
                return false;
            }

            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(byte[])
#if NET6_0_OR_GREATER
                || type == typeof(DateOnly) || type == typeof(TimeOnly)
#endif
                ;
        }

        public abstract object GetValue(object theObject);

        public abstract void SetValue(object theObject, object theValue);

        internal object ConvertToStorage(object value)
        {
            var converter = Converter;
            if (converter != null)
            {
                return converter.ConvertToStorageType(value);
            }

            if (value != null && ReferenceType != null && ReferenceType.KeyProperty != null && !ReferenceEquals(ReferenceType.KeyProperty, this))
            {
                return ReferenceType.KeyProperty.GetValue(value);
            }

            if (value is Enum)
            {
                return Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            }

            return value;
        }

        public override string ToString() => Name;
    }

    /// <summary>A member read from a property of the class; values go through the property, or through an installed accessor.</summary>
    public class ReflectionMemberInfo : XPMemberInfo
    {
        private readonly PropertyInfo property;
        // Replaced by the project (through reflection, by this name) with its own accessor.
        private IFieldAccessor fieldAccessor;

        public ReflectionMemberInfo(XPClassInfo owner, PropertyInfo property)
            : base(owner, property.Name, property.PropertyType, property.GetCustomAttributes(true).OfType<Attribute>())
        {
            this.property = property;
        }

        public PropertyInfo PropertyInfo => property;

        public override bool IsPublic => property.GetGetMethod() != null;

        public override bool IsReadOnly => !property.CanWrite;

        public override object GetValue(object theObject)
        {
            if (fieldAccessor != null)
            {
                return fieldAccessor.GetValue(theObject);
            }

            return property.CanRead ? property.GetValue(theObject, null) : null;
        }

        public override void SetValue(object theObject, object theValue)
        {
            if (fieldAccessor != null)
            {
                fieldAccessor.SetValue(theObject, theValue);
                return;
            }

            if (!property.CanWrite)
            {
                throw new InvalidOperationException($"The member '{Owner.FullName}.{Name}' is read-only.");
            }

            property.SetValue(theObject, theValue, null);
        }
    }

    /// <summary>
    /// A persistent field: a field of the class marked [Persistent], stored as a member named as the field
    /// (its column is the name the attribute gives). Values are read and written straight in the field.
    /// </summary>
    public class ReflectionFieldMemberInfo : XPMemberInfo
    {
        private readonly FieldInfo fieldInfo;

        public ReflectionFieldMemberInfo(XPClassInfo owner, FieldInfo field)
            : base(owner, field.Name, field.FieldType, field.GetCustomAttributes(true).OfType<Attribute>())
        {
            this.fieldInfo = field;
        }

        public FieldInfo FieldInfo => fieldInfo;

        public override bool IsPublic => fieldInfo.IsPublic;

        public override bool IsReadOnly => fieldInfo.IsInitOnly;

        public override object GetValue(object theObject) => fieldInfo.GetValue(theObject);

        public override void SetValue(object theObject, object theValue) => fieldInfo.SetValue(theObject, theValue);
    }

    /// <summary>A member with no property behind it; its value is kept with the object.</summary>
    public class XPCustomMemberInfo : XPMemberInfo
    {
        public XPCustomMemberInfo(XPClassInfo owner, string propertyName, Type propertyType, XPClassInfo referenceType, bool nonPersistent, bool nonPublic, params Attribute[] attributes)
            : base(owner, propertyName, propertyType ?? referenceType?.ClassType, BuildAttributes(nonPersistent, attributes))
        {
            IsNonPublic = nonPublic;
        }

        private static IEnumerable<Attribute> BuildAttributes(bool nonPersistent, Attribute[] attributes)
        {
            var list = new List<Attribute>(attributes ?? Array.Empty<Attribute>());
            if (nonPersistent && !list.OfType<NonPersistentAttribute>().Any())
            {
                list.Add(new NonPersistentAttribute());
            }

            return list;
        }

        public bool IsNonPublic { get; }

        public override bool IsPublic => !IsNonPublic;

        public override bool IsReadOnly => false;

        public override bool IsDynamic => true;

        public override object GetValue(object theObject)
        {
            if (theObject is PersistentBase persistent)
            {
                return persistent.GetCustomMemberValue(this);
            }

            return null;
        }

        public override void SetValue(object theObject, object theValue)
        {
            if (theObject is PersistentBase persistent)
            {
                persistent.SetCustomMemberValue(this, theValue);
                return;
            }

            throw new InvalidOperationException($"The member '{Name}' can only be set on persistent objects.");
        }
    }
}
