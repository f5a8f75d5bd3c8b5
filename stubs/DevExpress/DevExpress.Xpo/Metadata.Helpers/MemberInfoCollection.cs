// Stands in for DevExpress.Xpo.Metadata.Helpers (MemberInfoCollection: the members a session writes, or the members of
// a path), written from this project's callers.
using System;
using System.Collections.Generic;
using DevExpress.Data.Filtering.Exceptions;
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

        /// <summary>
        /// The members a dotted path passes, from the class on: each part a member of the class the one before it refers
        /// to (or of the items of a collection). Throws when a part names no member.
        /// </summary>
        public static MemberInfoCollection ParsePath(XPClassInfo classInfo, string path)
        {
            if (classInfo == null)
            {
                throw new ArgumentNullException(nameof(classInfo));
            }

            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentException("The member path is empty.", nameof(path));
            }

            var result = new MemberInfoCollection(classInfo);
            var current = classInfo;
            foreach (var part in path.Split('.'))
            {
                if (current == null)
                {
                    throw new InvalidPropertyPathException($"The path '{path}' goes on past a member that refers to no class.");
                }

                var member = current.FindMember(part.Trim())
                    ?? throw new InvalidPropertyPathException($"The class '{current.FullName}' has no member '{part}' (path '{path}').");
                result.Add(member);
                current = member.IsCollection || member.IsAssociationList ? member.CollectionElementType : member.ReferenceType;
            }

            return result;
        }
    }
}
