/*
 * Property attribute that configures a type-filtering editor in one of two ways: by a base Type,
 * optionally including abstract types, or by the permission-matrix flag alone. The bool-only
 * constructor leaves Type null and IncludeAbstractTypes false.
 */
using System;

namespace VELTETOR.Enterprise.BusinessModelling.General
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class FilterTypePropertyEditorAttribute : Attribute
    {
        public Type Type { get; private set; }
        public bool IncludeAbstractTypes { get; private set; }
        public bool PermissionMatrixTypesOnly { get; private set; }

        public FilterTypePropertyEditorAttribute(Type type) : this(type, false)
        { }

        public FilterTypePropertyEditorAttribute(bool permissionMatrixTypesOnly)
            : this(null, false)
        {
            PermissionMatrixTypesOnly = permissionMatrixTypesOnly;
        }

        public FilterTypePropertyEditorAttribute(Type type, bool includeAbstractTypes)
        {
            IncludeAbstractTypes = includeAbstractTypes;
            Type = type;
        }
    }
}
