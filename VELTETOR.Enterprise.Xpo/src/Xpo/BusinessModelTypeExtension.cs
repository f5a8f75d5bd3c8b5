using System;
using System.Collections.Generic;
using System.Linq;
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
        /// Short name of the type behind the business model type; null like <see cref="GetFullName"/>.
        /// </summary>
        public static string GetName(this BusinessModelType modelType)
        {
            return modelType?.SystemType?.Name;
        }

        /// <summary>
        /// The type behind the business model type; null for an invalid type and for null.
        /// </summary>
        public static Type GetSystemType(this BusinessModelType modelType)
        {
            return modelType?.SystemType;
        }

        /// <summary>
        /// The type itself (unless <paramref name="includingSelf"/> is false), then each base type that is a business model type, nearest first.
        /// </summary>
        public static IEnumerable<BusinessModelType> GetAllParents(this BusinessModelType modelType, bool includingSelf = true)
        {
            for (var type = includingSelf ? modelType.SystemType : modelType.SystemType?.BaseType; type != null; type = type.BaseType)
            {
                var parent = type == modelType.SystemType ? modelType : BusinessModelType.Get(type, throwExceptionIfNotFound: false);
                if (parent != null)
                {
                    yield return parent;
                }
            }
        }

        /// <summary>
        /// The business model types derived from this one, with or without the type itself.
        /// </summary>
        public static IEnumerable<BusinessModelType> GetAllChildren(this BusinessModelType modelType, bool includingSelf)
        {
            var systemType = modelType.SystemType;
            return BusinessModelType.GetAll().Where(x => x.SystemType != null && systemType != null
                && (x.SystemType.IsSubclassOf(systemType) || (includingSelf && x.SystemType == systemType)));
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
