using System;
using DevExpress.ExpressApp.DC;

namespace VELTETOR.Enterprise.Xpo
{
    /// <summary>
    /// Resolves the <see cref="BusinessModelType"/> of a type, of type metadata or of an object. Each
    /// lookup throws when the type is not registered in the business model type repository.
    /// </summary>
    public static class BusinessModelTypeExtension
    {
        public static BusinessModelType ToBusinessModelType(this Type type)
        {
            return BusinessModelType.Get(type);
        }

        public static BusinessModelType ToBusinessModelType(this ElrivioTypeInfo typeInfo)
        {
            return BusinessModelType.Get(typeInfo);
        }

        public static BusinessModelType ToBusinessModelType(this ITypeInfo typeInfo)
        {
            return BusinessModelType.Get(typeInfo);
        }

        /// <summary>
        /// Full name of the type behind the business model type; null for an invalid type (one
        /// whose key no longer maps to a type) and for null.
        /// </summary>
        public static string GetFullName(this BusinessModelType modelType)
        {
            return modelType?.SystemType?.FullName;
        }

        /// <summary>
        /// The object's own type metadata decides, so a derived object gives its derived type.
        /// </summary>
        public static BusinessModelType ToBusinessModelType(this IElrivioObject obj)
        {
            return BusinessModelType.Get(obj.TypeInfo);
        }
    }
}
