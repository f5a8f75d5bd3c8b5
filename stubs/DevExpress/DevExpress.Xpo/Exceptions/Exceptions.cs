// Stands in for DevExpress.Xpo.Exceptions (metadata and session exceptions of DevExpress XPO), written from this project's callers.
using System;

namespace DevExpress.Xpo.Exceptions
{
    /// <summary>A class has no member of the requested name.</summary>
    public class PropertyMissingException : Exception
    {
        public PropertyMissingException(string objectType, string propertyName)
            : base($"The '{objectType}' class has no member named '{propertyName}'.")
        {
            ObjectType = objectType;
            PropertyName = propertyName;
        }

        public string ObjectType { get; }
        public string PropertyName { get; }
    }

    /// <summary>No metadata can be made for a type (it is not a persistent class).</summary>
    public class CannotResolveClassInfoException : Exception
    {
        public CannotResolveClassInfoException(string typeName)
            : base($"Cannot resolve the class info of '{typeName}': it is not a persistent class.")
        {
            TypeName = typeName;
        }

        public string TypeName { get; }
    }

    /// <summary>An object of one session was used in another.</summary>
    public class SessionMixingException : Exception
    {
        public SessionMixingException(Session session, object obj)
            : base($"The object '{obj}' belongs to another session than '{session}'.")
        {
        }
    }

    /// <summary>A class without a key member was used where a key is needed.</summary>
    public class KeyPropertyAbsentException : Exception
    {
        public KeyPropertyAbsentException(string className)
            : base($"The class '{className}' has no key member.")
        {
        }
    }

    /// <summary>Objects could not be loaded (a record to read again is no longer stored).</summary>
    public class CannotLoadObjectsException : Exception
    {
        public CannotLoadObjectsException(string message)
            : base(message)
        {
        }
    }
}
