// Stands in for DevExpress.ExpressApp.DC.FriendlyKeyPropertyAttribute (the member users know an object by, besides its
// key), written from this project's callers.
using System;

namespace DevExpress.ExpressApp.DC
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
    public class FriendlyKeyPropertyAttribute : Attribute
    {
        public FriendlyKeyPropertyAttribute(string memberName)
        {
            MemberName = memberName;
        }

        public string MemberName { get; }

        /// <summary>The friendly key member the type (or, when recursive, one of its base types) declares; null when none does.</summary>
        public static string FindFriendlyKeyMemberName(ITypeInfo typeInfo, bool recursive) =>
            typeInfo?.FindAttribute<FriendlyKeyPropertyAttribute>(recursive)?.MemberName;
    }
}
