// Stands in for DevExpress.Xpo.Metadata.Helpers (MemberInfoCollection), written from this project's callers.
using System.Collections.Generic;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo.Metadata.Helpers
{
    /// <summary>A list of members of one class, as the session writes them on insert or update.</summary>
    public class MemberInfoCollection : List<XPMemberInfo>
    {
        public MemberInfoCollection(XPClassInfo classInfo)
        {
            ClassInfo = classInfo;
        }

        public MemberInfoCollection(XPClassInfo classInfo, IEnumerable<XPMemberInfo> members) : base(members)
        {
            ClassInfo = classInfo;
        }

        public XPClassInfo ClassInfo { get; }

        /// <summary>The member with the given name, or null.</summary>
        public XPMemberInfo FindMember(string name) => Find(m => m.Name == name);
    }
}
