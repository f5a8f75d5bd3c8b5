// Stands in for DevExpress.ExpressApp.DC (the XAF types info interfaces IBaseInfo, ITypeInfo, IMemberInfo, ITypesInfo,
// IAssemblyInfo, IEntityStore, and IsAttributeDefined), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

namespace DevExpress.ExpressApp.DC
{
    /// <summary>What types and members share: their attributes and extenders.</summary>
    public interface IBaseInfo
    {
        /// <summary>The attributes, inherited ones included.</summary>
        IEnumerable<Attribute> Attributes { get; }

        void AddAttribute(Attribute attribute);

        T FindAttribute<T>() where T : Attribute;

        /// <summary>With <paramref name="recursive"/> false only the attributes declared on this type or member itself.</summary>
        T FindAttribute<T>(bool recursive) where T : Attribute;

        IEnumerable<T> FindAttributes<T>() where T : Attribute;

        IEnumerable<T> FindAttributes<T>(bool recursive) where T : Attribute;

        T GetExtender<T>() where T : class;

        void AddExtender<T>(T extender) where T : class;
    }

    /// <summary>Metadata of a type: its members, persistence, key, base type and descendants.</summary>
    public interface ITypeInfo : IBaseInfo
    {
        Type Type { get; }
        string Name { get; }
        string FullName { get; }
        ITypeInfo Base { get; }
        IEnumerable<IMemberInfo> OwnMembers { get; }
        IEnumerable<IMemberInfo> Members { get; }
        bool IsVisible { get; }
        bool IsInterface { get; }
        bool IsValueType { get; }
        bool IsListType { get; }
        bool IsAbstract { get; }
        bool IsDomainComponent { get; }
        bool IsPersistent { get; }
        bool IsNullable { get; }
        bool HasDescendants { get; }
        bool HasPublicConstructor { get; }
        IMemberInfo KeyMember { get; }
        ReadOnlyCollection<IMemberInfo> KeyMembers { get; }
        ITypeInfo UnderlyingTypeInfo { get; }
        IAssemblyInfo AssemblyInfo { get; }
        IMemberInfo ReferenceToOwner { get; }
        IMemberInfo DeclaredDefaultMember { get; }
        IMemberInfo DefaultMember { get; }
        IEnumerable<ITypeInfo> ImplementedInterfaces { get; }
        IEnumerable<ITypeInfo> Implementors { get; }
        IEnumerable<ITypeInfo> Descendants { get; }

        /// <summary>A member by name; a dotted name gives a path member.</summary>
        IMemberInfo FindMember(string name);

        IMemberInfo CreateMember(string memberName, Type memberType);
        IEnumerable<ITypeInfo> GetDependentTypes(Predicate<ITypeInfo> filter);
        IEnumerable<ITypeInfo> GetRequiredTypes(Predicate<ITypeInfo> filter);
        bool IsAssignableFrom(ITypeInfo from);
        bool Implements<T>();
        object CreateInstance(params object[] args);
    }

    /// <summary>Metadata of a member (property, XPO member or a path of members).</summary>
    public interface IMemberInfo : IBaseInfo
    {
        string Name { get; }
        ITypeInfo Owner { get; }
        Type MemberType { get; }
        ITypeInfo MemberTypeInfo { get; }
        bool IsPersistent { get; }
        bool IsProperty { get; }
        bool IsList { get; }
        bool IsAssociation { get; }
        bool IsAggregated { get; }
        bool IsPublic { get; }
        bool IsCustom { get; }
        bool IsVisible { get; }
        bool IsInStruct { get; }
        bool IsReadOnly { get; }
        bool IsKey { get; }
        bool IsAutoGenerate { get; }
        bool IsDelayed { get; }
        bool IsAliased { get; }
        bool IsService { get; }
        bool IsManyToMany { get; }
        bool IsReferenceToOwner { get; }
        IMemberInfo AssociatedMemberInfo { get; }
        ITypeInfo ListElementTypeInfo { get; }
        Type ListElementType { get; }
        string DisplayName { get; }
        int Size { get; }
        int ValueMaxLength { get; }
        IMemberInfo LastMember { get; }
        string BindingName { get; }
        string Expression { get; }
        object GetValue(object obj);
        void SetValue(object obj, object value);
        object GetOwnerInstance(object obj);
        IList<IMemberInfo> GetPath();
        string SerializeValue(object obj);
        object DeserializeValue(string value);
        void AddAttribute(Attribute attribute, bool skipRefresh);
    }

    /// <summary>The registry of type infos.</summary>
    public interface ITypesInfo
    {
        IEnumerable<ITypeInfo> PersistentTypes { get; }
        bool CanInstantiate(Type type);
        IMemberInfo CreatePath(IMemberInfo first, IMemberInfo second);
        IAssemblyInfo FindAssemblyInfo(Type ofType);
        IAssemblyInfo FindAssemblyInfo(Assembly assembly);
        ITypeInfo FindTypeInfo(Type type);
        ITypeInfo FindTypeInfo(string typeName);
        void GenerateEntities();
        void GenerateEntities(string generatedAssemblyFile);
        void LoadTypes(Assembly assembly);
        void RefreshInfo(ITypeInfo info);
        void RefreshInfo(Type type);
        void RegisterDomainLogic(Type interfaceType, Type logicType);
        void RegisterEntity(string name, Type interfaceType);
        void RegisterEntity(string name, Type interfaceType, Type baseClass);
        void RegisterEntity(Type entityType);
        void RegisterSharedPart(Type interfaceType);
        void UnregisterDomainLogic(Type interfaceType, Type logicType);
    }

    /// <summary>An assembly the types info has seen.</summary>
    public interface IAssemblyInfo
    {
        Assembly Assembly { get; }
    }

    /// <summary>A source of entity types a <see cref="TypesInfo"/> consults (XPO classes, non-persistent classes).</summary>
    public interface IEntityStore
    {
        /// <summary>Whether the store describes the type.</summary>
        bool CanRegister(Type type);

        void RegisterEntity(Type type);

        IEnumerable<Type> RegisteredEntities { get; }
    }

    public static class BaseInfoExtensions
    {
        /// <summary>Whether the type or member has the attribute (with <paramref name="recursive"/> false: declares it itself).</summary>
        public static bool IsAttributeDefined<T>(this IBaseInfo info, bool recursive) where T : Attribute =>
            info != null && info.FindAttribute<T>(recursive) != null;
    }
}
