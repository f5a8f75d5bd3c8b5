/*
 * Registers a CLR class as an OData complex type and adds its public properties by kind. Enum
 * properties are added as enum properties, and each enum type is registered once with all of its
 * values. Value types and strings become plain properties, and other enumerables become collection
 * properties. Any other reference type property is skipped.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp.Xpo;
using Microsoft.AspNet.OData.Builder;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.WebAPI.OData.Attributes;
using VELTETOR.Enterprise.WebAPI.OData.Builders;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise
{
    public static class ModelBuilderExtensions
    {
        public static ComplexTypeConfiguration RegisterComplexType<TComplexType>(this XpoODataModelBuilder modelBuilder) where TComplexType : class
        {
            var complexTypeConfiguration = modelBuilder.AddComplexType(typeof(TComplexType));

            var properties = typeof(TComplexType).GetProperties();
            foreach (var property in properties)
            {
                if (property.PropertyType.IsEnum)
                {
                    // Existing enum types are matched by FullName, so an enum used by several
                    // properties or complex types is registered only once.
                    if (!modelBuilder.EnumTypes.Any(i => i.FullName == property.PropertyType.FullName))
                    {
                        var enumType = modelBuilder.AddEnumType(property.PropertyType);
                        // Every declared value of the enum becomes a member of the registered enum
                        // type.
                        foreach (var value in Enum.GetValues(property.PropertyType))
                        {
                            enumType.AddMember((Enum)Enum.ToObject(property.PropertyType, value));
                        }
                    }
                    complexTypeConfiguration.AddEnumProperty(property);
                    continue;
                }
                else if (property.PropertyType.IsValueType || property.PropertyType.IsPrimitive || property.PropertyType == typeof(string))
                {
                    complexTypeConfiguration.AddProperty(property);
                    continue;
                }
                else if (property.PropertyType != typeof(string) && typeof(System.Collections.IEnumerable).IsAssignableFrom(property.PropertyType))
                {
                    complexTypeConfiguration.AddCollectionProperty(property);
                    continue;
                }
            }

            return complexTypeConfiguration;
        }
    }
}
