// Stands in for DevExpress.ExpressApp.DC member infos (XafMemberInfo for properties and XPO members, MemberPathInfo
// for dotted paths), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;

namespace DevExpress.ExpressApp.DC
{
    /// <summary>
    /// A member of a type: a public property, an XPO member without a property (service fields, custom members) or a
    /// custom member created through <see cref="ITypeInfo.CreateMember"/>.
    /// </summary>
    public class XafMemberInfo : BaseInfo, IMemberInfo
    {
        private readonly TypeInfo owner;
        private readonly PropertyInfo property;
        private readonly XPMemberInfo ownXpMember;
        private readonly ConditionalWeakTable<object, StrongBox<object>> customValues;

        internal XafMemberInfo(TypeInfo owner, PropertyInfo property, XPMemberInfo xpMember, string customName = null, Type customType = null)
        {
            this.owner = owner;
            this.property = property;
            ownXpMember = xpMember;
            Name = property?.Name ?? xpMember?.Name ?? customName;
            MemberType = property?.PropertyType ?? xpMember?.MemberType ?? customType;
            IsCustom = customName != null;
            if (property == null && xpMember == null)
            {
                customValues = new ConditionalWeakTable<object, StrongBox<object>>();
            }

            if (property != null)
            {
                InitAttributes(ReadAttributes(property, true), ReadAttributes(property, false));
            }
            else if (xpMember != null)
            {
                InitAttributes(xpMember.Attributes, xpMember.Attributes);
            }
        }

        private static IEnumerable<Attribute> ReadAttributes(PropertyInfo property, bool inherit)
        {
            try
            {
                return Attribute.GetCustomAttributes(property, inherit);
            }
            catch (Exception)
            {
                return Array.Empty<Attribute>();
            }
        }

        public string Name { get; }

        public ITypeInfo Owner => owner;

        public Type MemberType { get; }

        /// <summary>The XPO member of the owner's class info with this name, when the owner is an XPO class.</summary>
        internal XPMemberInfo XPMemberInfo => ownXpMember ?? owner.ClassInfo?.FindMember(Name);

        public ITypeInfo MemberTypeInfo => MemberType == null ? null : owner.TypesInfo.FindTypeInfo(MemberType);

        public bool IsPersistent => XPMemberInfo?.IsPersistent ?? false;

        public bool IsProperty => property != null;

        public bool IsList
        {
            get
            {
                var xpMember = XPMemberInfo;
                if (xpMember != null && xpMember.IsCollection)
                {
                    return true;
                }

                return IsListType(MemberType);
            }
        }

        internal static bool IsListType(Type type)
        {
            if (type == null || type == typeof(string) || type.IsArray)
            {
                return false;
            }

            if (typeof(IList).IsAssignableFrom(type) || typeof(XPBaseCollection).IsAssignableFrom(type))
            {
                return true;
            }

            return GetGenericElementType(type) is Type element && !element.IsValueType && element != typeof(string);
        }

        private static Type GetGenericElementType(Type type)
        {
            if (type.IsGenericType)
            {
                var definition = type.GetGenericTypeDefinition();
                if (definition == typeof(IEnumerable<>) || definition == typeof(ICollection<>) || definition == typeof(IList<>)
                    || definition == typeof(IReadOnlyList<>) || definition == typeof(IReadOnlyCollection<>) || definition == typeof(List<>))
                {
                    return type.GetGenericArguments()[0];
                }
            }

            var enumerable = type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable?.GetGenericArguments()[0];
        }

        public Type ListElementType
        {
            get
            {
                if (!IsList)
                {
                    return null;
                }

                var generic = GetGenericElementType(MemberType);
                if (generic != null && generic != typeof(object))
                {
                    return generic;
                }

                return XPMemberInfo?.CollectionElementType?.ClassType ?? generic;
            }
        }

        public ITypeInfo ListElementTypeInfo => ListElementType is Type element ? owner.TypesInfo.FindTypeInfo(element) : null;

        public bool IsAssociation => XPMemberInfo?.IsAssociation ?? false;

        public IMemberInfo AssociatedMemberInfo
        {
            get
            {
                var associated = XPMemberInfo?.GetAssociatedMember();
                if (associated == null)
                {
                    return null;
                }

                return owner.TypesInfo.FindTypeInfo(associated.Owner.ClassType)?.FindMember(associated.Name);
            }
        }

        public bool IsAggregated => XPMemberInfo?.IsAggregated ?? FindAttribute<AggregatedAttribute>() != null;

        public bool IsPublic => property != null ? property.GetGetMethod() != null : XPMemberInfo?.IsPublic ?? true;

        public bool IsCustom { get; }

        public bool IsVisible
        {
            get
            {
                var browsable = FindAttribute<BrowsableAttribute>();
                return IsPublic && (browsable == null || browsable.Browsable) && !(XPMemberInfo is ServiceField);
            }
        }

        public bool IsInStruct => false;

        public bool IsReadOnly
        {
            get
            {
                if (property != null)
                {
                    return property.GetSetMethod() == null;
                }

                return XPMemberInfo?.IsReadOnly ?? false;
            }
        }

        public bool IsKey => XPMemberInfo?.IsKey ?? FindAttribute<KeyAttribute>() != null || FindAttribute<Data.KeyAttribute>() != null;

        public bool IsAutoGenerate => XPMemberInfo?.IsAutoGenerate ?? FindAttribute<KeyAttribute>()?.AutoGenerate ?? false;

        public bool IsDelayed => XPMemberInfo?.IsDelayed ?? false;

        public bool IsAliased => FindAttribute<PersistentAliasAttribute>() != null;

        public bool IsService => XPMemberInfo?.IsService ?? false;

        public bool IsManyToMany => XPMemberInfo?.IsManyToMany ?? false;

        /// <summary>A reference whose counterpart collection aggregates the objects of this member's owner.</summary>
        public bool IsReferenceToOwner => IsAssociation && !IsList && AssociatedMemberInfo is IMemberInfo other && other.IsList && other.IsAggregated;

        public string DisplayName
        {
            get
            {
                var displayName = FindAttribute<System.ComponentModel.DisplayNameAttribute>()?.DisplayName
                    ?? FindAttribute<DevExpress.Xpo.DisplayNameAttribute>()?.DisplayName;
                return string.IsNullOrEmpty(displayName) ? SplitName(Name) : displayName;
            }
        }

        internal static string SplitName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            var sb = new StringBuilder(name.Length + 4);
            for (var i = 0; i < name.Length; i++)
            {
                var c = name[i];
                if (i > 0 && char.IsUpper(c) && (char.IsLower(name[i - 1]) || (i + 1 < name.Length && char.IsLower(name[i + 1]) && char.IsUpper(name[i - 1]))))
                {
                    sb.Append(' ');
                }

                sb.Append(c == '_' ? ' ' : c);
            }

            return sb.ToString();
        }

        /// <summary>The declared size (<see cref="SizeAttribute"/>), else the XPO mapping size for strings, else 0.</summary>
        public int Size
        {
            get
            {
                var size = FindAttribute<SizeAttribute>();
                if (size != null)
                {
                    return size.Size;
                }

                if (MemberType == typeof(string) && XPMemberInfo is XPMemberInfo xpMember)
                {
                    return xpMember.MappingFieldSize;
                }

                return 0;
            }
        }

        public int ValueMaxLength => MemberType == typeof(string) ? Size : 0;

        public IMemberInfo LastMember => this;

        public string BindingName => Name;

        public string Expression => FindAttribute<PersistentAliasAttribute>()?.AliasExpression;

        public object GetValue(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            if (property != null)
            {
                var getter = property.GetGetMethod(true);
                return getter == null ? null : getter.Invoke(obj, null);
            }

            if (ownXpMember != null)
            {
                return ownXpMember.GetValue(obj);
            }

            return customValues.TryGetValue(obj, out var box) ? box.Value : null;
        }

        public void SetValue(object obj, object value)
        {
            if (obj == null)
            {
                return;
            }

            if (property != null)
            {
                var setter = property.GetSetMethod(true);
                if (setter == null)
                {
                    throw new InvalidOperationException($"The member '{owner.FullName}.{Name}' is read-only.");
                }

                setter.Invoke(obj, new[] { value });
                return;
            }

            if (ownXpMember != null)
            {
                ownXpMember.SetValue(obj, value);
                return;
            }

            customValues.Remove(obj);
            customValues.Add(obj, new StrongBox<object>(value));
        }

        public object GetOwnerInstance(object obj) => obj;

        public IList<IMemberInfo> GetPath() => new List<IMemberInfo> { this };

        public string SerializeValue(object obj) => MemberValueConverter.Serialize(GetValue(obj));

        public object DeserializeValue(string value) => MemberValueConverter.Deserialize(value, MemberType);

        /// <summary>
        /// skipRefresh is ignored in this stub, unlike XAF, where it decides whether the types info
        /// is refreshed after the attribute is added.
        /// </summary>
        public void AddAttribute(Attribute attribute, bool skipRefresh) => AddAttribute(attribute);

        public override string ToString() => Name;
    }

    /// <summary>A path of members such as "Customer.Address.City", evaluated member by member.</summary>
    public class MemberPathInfo : BaseInfo, IMemberInfo
    {
        private readonly List<IMemberInfo> path;

        internal MemberPathInfo(ITypeInfo owner, IList<IMemberInfo> members)
        {
            Owner = owner;
            path = new List<IMemberInfo>();
            foreach (var member in members)
            {
                path.AddRange(member.GetPath());
            }

            Name = string.Join(".", path.Select(m => m.Name));
            var last = path[path.Count - 1];
            InitAttributes(last.Attributes, last.Attributes);
        }

        public string Name { get; }

        public ITypeInfo Owner { get; }

        public IMemberInfo LastMember => path[path.Count - 1];

        public Type MemberType => LastMember.MemberType;

        public ITypeInfo MemberTypeInfo => LastMember.MemberTypeInfo;

        public bool IsPersistent => path.All(m => m.IsPersistent);

        public bool IsProperty => LastMember.IsProperty;

        public bool IsList => LastMember.IsList;

        public bool IsAssociation => LastMember.IsAssociation;

        public bool IsAggregated => LastMember.IsAggregated;

        public bool IsPublic => path.All(m => m.IsPublic);

        public bool IsCustom => LastMember.IsCustom;

        public bool IsVisible => path.All(m => m.IsVisible);

        public bool IsInStruct => false;

        public bool IsReadOnly => LastMember.IsReadOnly;

        public bool IsKey => LastMember.IsKey;

        public bool IsAutoGenerate => LastMember.IsAutoGenerate;

        public bool IsDelayed => LastMember.IsDelayed;

        public bool IsAliased => LastMember.IsAliased;

        public bool IsService => LastMember.IsService;

        public bool IsManyToMany => LastMember.IsManyToMany;

        public bool IsReferenceToOwner => LastMember.IsReferenceToOwner;

        public IMemberInfo AssociatedMemberInfo => LastMember.AssociatedMemberInfo;

        public ITypeInfo ListElementTypeInfo => LastMember.ListElementTypeInfo;

        public Type ListElementType => LastMember.ListElementType;

        public string DisplayName => string.Join(".", path.Select(m => m.DisplayName));

        public int Size => LastMember.Size;

        public int ValueMaxLength => LastMember.ValueMaxLength;

        public string BindingName => Name;

        public string Expression => LastMember.Expression;

        /// <summary>The object that holds the last member's value: the value of all but the last step; null when a step is null.</summary>
        public object GetOwnerInstance(object obj)
        {
            var current = obj;
            for (var i = 0; i < path.Count - 1 && current != null; i++)
            {
                current = path[i].GetValue(current);
            }

            return current;
        }

        public object GetValue(object obj)
        {
            var ownerInstance = GetOwnerInstance(obj);
            return ownerInstance == null ? null : LastMember.GetValue(ownerInstance);
        }

        public void SetValue(object obj, object value)
        {
            var ownerInstance = GetOwnerInstance(obj);
            if (ownerInstance != null)
            {
                LastMember.SetValue(ownerInstance, value);
            }
        }

        public IList<IMemberInfo> GetPath() => path.ToList();

        public string SerializeValue(object obj) => MemberValueConverter.Serialize(GetValue(obj));

        public object DeserializeValue(string value) => MemberValueConverter.Deserialize(value, MemberType);

        public void AddAttribute(Attribute attribute, bool skipRefresh) => AddAttribute(attribute);

        public override string ToString() => Name;
    }

    /// <summary>Member values as invariant strings, as <see cref="IMemberInfo.SerializeValue"/> writes them.</summary>
    internal static class MemberValueConverter
    {
        public static string Serialize(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case Type type:
                    return type.AssemblyQualifiedName;
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    var converter = TypeDescriptor.GetConverter(value.GetType());
                    return converter.CanConvertTo(typeof(string)) ? converter.ConvertToInvariantString(value) : value.ToString();
            }
        }

        public static object Deserialize(string value, Type type)
        {
            if (value == null || type == null)
            {
                return null;
            }

            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(string))
            {
                return value;
            }

            if (target == typeof(Type))
            {
                return Type.GetType(value, false);
            }

            var converter = TypeDescriptor.GetConverter(target);
            if (converter.CanConvertFrom(typeof(string)))
            {
                return converter.ConvertFromInvariantString(value);
            }

            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
