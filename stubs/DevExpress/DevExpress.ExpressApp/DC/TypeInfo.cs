// Stands in for DevExpress.ExpressApp.DC.TypeInfo (the XAF type info of a CLR type), written from this project's
// callers. Members come from the type's public properties by reflection and, for XPO classes, from the XPO class
// info of the types info's XPO source (its service members included); persistence, keys and associations are
// those XPO reports.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;

namespace DevExpress.ExpressApp.DC
{
    public class TypeInfo : BaseInfo, ITypeInfo
    {
        private readonly object sync = new object();
        private Dictionary<string, IMemberInfo> ownMembers;
        private Dictionary<string, IMemberInfo> allMembers;
        private readonly List<IMemberInfo> customMembers = new List<IMemberInfo>();

        internal TypeInfo(Type type, TypesInfo typesInfo)
        {
            Type = type ?? throw new ArgumentNullException(nameof(type));
            TypesInfo = typesInfo;
            InitAttributes(ReadAttributes(type, true), ReadAttributes(type, false));
        }

        private static IEnumerable<Attribute> ReadAttributes(Type type, bool inherit)
        {
            try
            {
                return Attribute.GetCustomAttributes(type, inherit);
            }
            catch (Exception)
            {
                return Array.Empty<Attribute>();
            }
        }

        internal TypesInfo TypesInfo { get; }

        public Type Type { get; }

        public string Name => Type.Name;

        public string FullName => Type.FullName;

        /// <summary>The XPO class info of the type in the types info's XPO dictionary, when the type is an XPO class.</summary>
        internal XPClassInfo ClassInfo => TypesInfo.FindClassInfo(Type);

        /// <summary>The type info of the base class; null for roots (whose base is object) and for interfaces.</summary>
        public ITypeInfo Base
        {
            get
            {
                var baseType = Type.BaseType;
                return baseType == null || baseType == typeof(object) ? null : TypesInfo.FindTypeInfo(baseType);
            }
        }

        public bool IsVisible
        {
            get
            {
                var browsable = FindAttribute<BrowsableAttribute>();
                return (Type.IsPublic || Type.IsNestedPublic) && (browsable == null || browsable.Browsable);
            }
        }

        public bool IsInterface => Type.IsInterface;

        public bool IsValueType => Type.IsValueType;

        public bool IsListType => Type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(Type);

        public bool IsAbstract => Type.IsAbstract && !Type.IsInterface;

        public bool IsDomainComponent => IsPersistent || TypesInfo.IsRegisteredEntity(Type) || FindAttribute<DomainComponentAttribute>() != null;

        /// <summary>True for classes that XPO stores (a persistent XPO class info).</summary>
        public bool IsPersistent
        {
            get
            {
                if (Type.IsInterface)
                {
                    return false;
                }

                var classInfo = ClassInfo;
                return classInfo != null && classInfo.IsPersistent;
            }
        }

        public bool IsNullable => !Type.IsValueType || Nullable.GetUnderlyingType(Type) != null;

        public bool HasDescendants => Descendants.Any();

        public bool HasPublicConstructor => !Type.IsAbstract && !Type.IsInterface && Type.GetConstructors(BindingFlags.Public | BindingFlags.Instance).Length > 0;

        public IMemberInfo KeyMember
        {
            get
            {
                var keyProperty = ClassInfo?.KeyProperty;
                if (keyProperty != null)
                {
                    return FindMember(keyProperty.Name);
                }

                return Members.FirstOrDefault(m => m.IsKey);
            }
        }

        public ReadOnlyCollection<IMemberInfo> KeyMembers
        {
            get
            {
                var key = KeyMember;
                return new ReadOnlyCollection<IMemberInfo>(key == null ? new List<IMemberInfo>() : new List<IMemberInfo> { key });
            }
        }

        public ITypeInfo UnderlyingTypeInfo
        {
            get
            {
                var underlying = Nullable.GetUnderlyingType(Type);
                return underlying == null ? this : TypesInfo.FindTypeInfo(underlying);
            }
        }

        public IAssemblyInfo AssemblyInfo => TypesInfo.FindAssemblyInfo(Type.Assembly);

        public IMemberInfo ReferenceToOwner => Members.FirstOrDefault(m => m.IsReferenceToOwner);

        /// <summary>The member a <see cref="DefaultPropertyAttribute"/> names.</summary>
        public IMemberInfo DeclaredDefaultMember
        {
            get
            {
                var name = FindAttribute<DefaultPropertyAttribute>()?.Name;
                return string.IsNullOrEmpty(name) ? null : FindMember(name);
            }
        }

        /// <summary>The declared default member, else a member called Name, else one whose name ends with Name.</summary>
        public IMemberInfo DefaultMember
        {
            get
            {
                var declared = DeclaredDefaultMember;
                if (declared != null)
                {
                    return declared;
                }

                var members = Members.Where(m => m.IsPublic && m.MemberType == typeof(string)).ToList();
                return members.FirstOrDefault(m => m.Name == "Name")
                    ?? members.FirstOrDefault(m => m.Name.EndsWith("Name", StringComparison.Ordinal));
            }
        }

        public IEnumerable<ITypeInfo> ImplementedInterfaces => Type.GetInterfaces().Select(TypesInfo.FindTypeInfo).ToArray();

        /// <summary>The known classes that implement this interface.</summary>
        public IEnumerable<ITypeInfo> Implementors => Type.IsInterface
            ? TypesInfo.KnownTypeInfos().Where(t => !t.Type.IsInterface && Type.IsAssignableFrom(t.Type)).ToArray()
            : Array.Empty<ITypeInfo>();

        /// <summary>The known types (registered, XPO classes and those looked up so far) derived from this one.</summary>
        public IEnumerable<ITypeInfo> Descendants => TypesInfo.KnownTypeInfos()
            .Where(t => t.Type != Type && (Type.IsInterface ? Type.IsAssignableFrom(t.Type) : t.Type.IsSubclassOf(Type)))
            .ToArray();

        /// <summary>The members declared by this type.</summary>
        public IEnumerable<IMemberInfo> OwnMembers
        {
            get
            {
                EnsureMembers();
                return ownMembers.Values.ToArray();
            }
        }

        /// <summary>The members of this type and its base types; the same instances the declaring types hold.</summary>
        public IEnumerable<IMemberInfo> Members
        {
            get
            {
                EnsureMembers();
                return allMembers.Values.ToArray();
            }
        }

        // the members before a refresh: a refresh keeps their instances (what types and callers hold of them stays the same)
        private Dictionary<string, IMemberInfo> formerMembers;

        private IMemberInfo Former(string name) => formerMembers != null && formerMembers.TryGetValue(name, out var member) && member is XafMemberInfo ? member : null;

        internal void Refresh()
        {
            lock (sync)
            {
                formerMembers = ownMembers ?? formerMembers;
                ownMembers = null;
                allMembers = null;
            }
        }

        private void EnsureMembers()
        {
            if (allMembers != null)
            {
                return;
            }

            lock (sync)
            {
                if (allMembers != null)
                {
                    return;
                }

                var own = new Dictionary<string, IMemberInfo>();
                // Non-public properties are members too (IsPublic tells them apart); explicit interface implementations are not.
                var bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
                foreach (var property in Type.GetProperties(bindingFlags))
                {
                    if (property.GetIndexParameters().Length > 0 || own.ContainsKey(property.Name) || property.Name.Contains('.'))
                    {
                        continue;
                    }

                    own[property.Name] = Former(property.Name) ?? new XafMemberInfo(this, property, null);
                }

                if (Type.IsInterface)
                {
                    // Interfaces carry the members of the interfaces they extend.
                    foreach (var inherited in Type.GetInterfaces().SelectMany(i => i.GetProperties(BindingFlags.Public | BindingFlags.Instance)))
                    {
                        if (inherited.GetIndexParameters().Length == 0 && !own.ContainsKey(inherited.Name))
                        {
                            var declaring = (TypeInfo)TypesInfo.FindTypeInfo(inherited.DeclaringType);
                            own[inherited.Name] = declaring.FindMember(inherited.Name) ?? new XafMemberInfo(declaring, inherited, null);
                        }
                    }
                }

                var classInfo = ClassInfo;
                if (classInfo != null)
                {
                    // XPO members without a property of this type (service fields, custom members) belong to it too.
                    foreach (XPMemberInfo xpMember in classInfo.OwnMembers)
                    {
                        if (!own.ContainsKey(xpMember.Name) && !(xpMember is ReflectionMemberInfo))
                        {
                            own[xpMember.Name] = Former(xpMember.Name) ?? new XafMemberInfo(this, null, xpMember);
                        }
                    }
                }

                foreach (var custom in customMembers)
                {
                    own[custom.Name] = custom;
                }

                var all = new Dictionary<string, IMemberInfo>();
                if (Base is TypeInfo baseInfo)
                {
                    foreach (var member in baseInfo.Members)
                    {
                        all[member.Name] = member;
                    }
                }

                foreach (var member in own.Values)
                {
                    all[member.Name] = member;
                }

                ownMembers = own;
                allMembers = all;
            }
        }

        /// <summary>A member by name; "A.B.C" gives the path through the members' types; null when unknown.</summary>
        public IMemberInfo FindMember(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            if (name.IndexOf('.') >= 0)
            {
                var path = new List<IMemberInfo>();
                ITypeInfo current = this;
                foreach (var part in name.Split('.'))
                {
                    var member = current?.FindMember(part.Trim('[', ']', '^'));
                    if (member == null)
                    {
                        return null;
                    }

                    path.Add(member);
                    current = member.IsList ? member.ListElementTypeInfo : member.MemberTypeInfo;
                }

                return new MemberPathInfo(this, path);
            }

            EnsureMembers();
            if (allMembers.TryGetValue(name, out var found))
            {
                return found;
            }

            // A non-public property is found by its name (e.g. the type a CriteriaOptions attribute names), not listed.
            var hidden = Type.GetProperty(name, BindingFlags.NonPublic | BindingFlags.Instance);
            return hidden != null && hidden.GetIndexParameters().Length == 0 ? new XafMemberInfo(this, hidden, null) : null;
        }

        /// <summary>Adds a member that has no property: an XPO custom member for XPO classes, else one whose values the member keeps.</summary>
        public IMemberInfo CreateMember(string memberName, Type memberType)
        {
            var existing = FindMember(memberName);
            if (existing != null)
            {
                return existing;
            }

            XPMemberInfo xpMember = null;
            var classInfo = ClassInfo;
            if (classInfo != null)
            {
                xpMember = classInfo.FindMember(memberName) ?? classInfo.CreateMember(memberName, memberType);
            }

            var member = new XafMemberInfo(this, null, xpMember, memberName, memberType);
            lock (sync)
            {
                customMembers.Add(member);
            }

            Refresh();
            foreach (TypeInfo descendant in Descendants.OfType<TypeInfo>())
            {
                descendant.Refresh();
            }

            return member;
        }

        /// <summary>The known types whose members refer to this type.</summary>
        public IEnumerable<ITypeInfo> GetDependentTypes(Predicate<ITypeInfo> filter)
        {
            return TypesInfo.KnownTypeInfos()
                .Where(t => t != this && t.Members.Any(m => m.MemberTypeInfo == this || m.ListElementTypeInfo == this))
                .Where(t => filter == null || filter(t))
                .ToArray();
        }

        /// <summary>The types this type's members refer to.</summary>
        public IEnumerable<ITypeInfo> GetRequiredTypes(Predicate<ITypeInfo> filter)
        {
            var result = new List<ITypeInfo>();
            foreach (var member in Members)
            {
                var target = member.IsList ? member.ListElementTypeInfo : member.MemberTypeInfo;
                if (target != null && target != this && !target.IsValueType && target.Type != typeof(string) && !result.Contains(target)
                    && (filter == null || filter(target)))
                {
                    result.Add(target);
                }
            }

            return result;
        }

        public bool IsAssignableFrom(ITypeInfo from) => from != null && Type.IsAssignableFrom(from.Type);

        public bool Implements<T>() => typeof(T).IsAssignableFrom(Type);

        public object CreateInstance(params object[] args) => Activator.CreateInstance(Type, args);

        public override string ToString() => FullName;
    }

    /// <summary>Marks a class as a domain component: an entity XAF knows although XPO does not store it.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
    public sealed class DomainComponentAttribute : Attribute
    {
    }
}
