/*
 * Caches imported objects of one type under string keys and resolves the member used to match
 * rows. That member comes from ImportPropertyAttribute, or is IdOriginal when the attribute is
 * absent. Construction fails if the member does not exist. For system-object types, the
 * IsSystemObject member is looked up on first access and then kept.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Metadata
{
    public class ImportObjectCacheMap
    {
        public Type Type => TypeInfo.Type;
        public ElrivioTypeInfo TypeInfo { get; }
        public ElrivioMemberInfo ImportMember { get; }
        /// <summary>
        /// Uses the default case-sensitive string comparer, so keys that differ only in case are
        /// distinct.
        /// </summary>
        public Dictionary<string, ElrivioBaseObject> Objects { get; }
        public bool IsSystemObject => TypeInfo.HasSystemObjectInterface;
        private ElrivioMemberInfo isSystemObjectMember;
        /// <summary>
        /// Returns null for types without the system object interface. For the others, a missing
        /// IsSystemObject member throws on every access, since the null result is never cached.
        /// </summary>
        public ElrivioMemberInfo IsSystemObjectMember
        {
            get
            {
                if (IsSystemObject)
                {
                    if (isSystemObjectMember == null)
                    {
                        isSystemObjectMember = TypeInfo.FindMember(nameof(ISystemObject.IsSystemObject));
                        if (isSystemObjectMember == null)
                        {
                            throw new InvalidOperationException($"Type '{Type}' implements ISystemObject interface but {nameof(ISystemObject.IsSystemObject)} member was not found!");
                        }
                    }
                }

                return isSystemObjectMember;
            }
        }

        public ImportObjectCacheMap(ElrivioTypeInfo elrivioTypeInfo)
        {
            Objects = new Dictionary<string, ElrivioBaseObject>();
            TypeInfo = elrivioTypeInfo;

            // E.g. with no attribute the property name is IdOriginal, and the type must then have
            // an IdOriginal member.
            string propertyName = (elrivioTypeInfo.FindAttribute<ImportPropertyAttribute>()?.PropertyName) ?? nameof(IIdOriginalSupported.IdOriginal);
            ImportMember = elrivioTypeInfo.FindMember(propertyName);

            if (ImportMember == null)
            {
                throw new InvalidOperationException($"Type '{elrivioTypeInfo.Type.FullName}' cannot be used, because it has no '{propertyName}' member!");
            }
        }
    }
}
