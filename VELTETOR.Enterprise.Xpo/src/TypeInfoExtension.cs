/*
 * Converts DevExpress type and member metadata to Elrivio metadata. An object that already is the
 * Elrivio kind is returned as it is; otherwise it is looked up in XpoCache by its owning CLR type
 * and, for members, by name.
 */
using System;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise;

public static class TypeInfoExtension
{
    public static ElrivioTypeInfo ToElrivioTypeInfo(this ITypeInfo typeInfo)
    {
        // Any ITypeInfo that is not already an ElrivioTypeInfo is looked up in the cache by its CLR
        // type.
        return typeInfo as ElrivioTypeInfo ?? XpoCache.FindTypeInfo(typeInfo.Type);
    }

    public static ElrivioMemberInfo ToElrivioMemberInfo(this IMemberInfo memberInfo, bool throwExceptionIfNotFound = true)
    {
        if (memberInfo == null)
        {
            return null;
        }

        // throwExceptionIfNotFound is passed on to FindMember unchanged.
        return memberInfo as ElrivioMemberInfo ??
               XpoCache.FindTypeInfo(memberInfo.Owner.Type).FindMember(memberInfo.Name, throwExceptionIfNotFound);
    }

    /// <summary>
    /// This overload always goes through XpoCache, keyed by Owner.ClassType, and has no shortcut
    /// that returns null for a null argument.
    /// </summary>
    public static ElrivioMemberInfo ToElrivioMemberInfo(this XPMemberInfo memberInfo, bool throwExceptionIfNotFound = true)
    {
        return XpoCache.FindTypeInfo(memberInfo.Owner.ClassType).FindMember(memberInfo.Name, throwExceptionIfNotFound);
    }
}
