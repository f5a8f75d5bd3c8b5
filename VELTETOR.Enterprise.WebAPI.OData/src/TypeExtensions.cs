/*
 * Predicates over XPO member metadata. They identify the collection-changes member of
 * ICollectionChangesProvider types and members that Elrivio metadata marks as calculated. They
 * also test whether a member or type counts as simple: primitive, value type or string.
 */
using System;
using System.Reflection;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling.Interoperability;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;

namespace VELTETOR.Enterprise
{
    public static class TypeExtensions
    {
        internal static bool IsCollectionChangeProperty(this XPMemberInfo memberInfo)
        {
            var isCollectionChangesProperty = memberInfo.Name == nameof(ICollectionChangesProvider.CollectionChanges);
            // Both tests must pass, so a member with the same name on a class that does not
            // implement the interface returns false.
            var ownerImplementsInterface = typeof(ICollectionChangesProvider).IsAssignableFrom(memberInfo.Owner.ClassType);
            return isCollectionChangesProperty && ownerImplementsInterface;
        }

        /// <summary>
        /// Members with no Elrivio metadata or no XPO property are treated as not calculated.
        /// </summary>
        internal static bool IsCalculatedProperty(this XPMemberInfo memberInfo)
        {
            var elrivioMemberInfo = memberInfo.ToElrivioMemberInfo();
            if (elrivioMemberInfo?.XpoProperty == null)
                return false;
            return elrivioMemberInfo.XpoProperty.MemberType == ElrivioMemberType.Calculated;
        }

        internal static bool IsSimpleType(this XPMemberInfo memberInfo)
        {
            return IsSimpleType(memberInfo.MemberType);
        }

        internal static bool IsSimpleType(this Type type)
        {
            // Because any value type passes, enums, structs such as DateTime, and Nullable<T> all
            // count as simple.
            return type.IsPrimitive || type.IsValueType || type == typeof(string);
        }
    }
}
