/*
 * During controller discovery, adds a controller for every entity set in the XPO OData model that
 * has no hand-written controller. It does this by closing a generic controller type over the
 * entity's CLR type and key type. A controller counts as hand-written if it is a non-generic
 * IXpoODataController already in the feature whose base class has the entity type as its first
 * generic argument. GenericControllerRouteConvention then names the added closed types.
 */
using VELTETOR.Enterprise.WebAPI.OData.Builders;
using VELTETOR.Enterprise.WebAPI.OData.Controllers;

using Microsoft.AspNet.OData.Builder;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.OData.Edm;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VELTETOR.Enterprise.WebAPI.OData.Providers
{
    /// <summary>
    /// A class that adds dynamica controllers for all XPO types in the model. The type mapping is made at controller
    /// route mapping convention - <see cref="GenericControllerRouteConvention"/>. 
    /// </summary>
    public class GenericTypeControllerFeatureProvider : IApplicationFeatureProvider<ControllerFeature>
    {
        private XpoODataModelBuilder ModelBuilder { get; }

        /// <summary>
        /// Must be an open generic type with two parameters, entity type first and key type second,
        /// because PopulateFeature closes it with exactly those two arguments.
        /// </summary>
        public Type GenericControllerType { get; init; }

        public GenericTypeControllerFeatureProvider(XpoODataModelBuilder modelBuilder, Type genericControllerType)
        {
            if (genericControllerType == null)
            {
                // A null argument falls back to the default XPO OData controller.
                GenericControllerType = typeof(XpoODataController<,>);
            }
            else
            {
                GenericControllerType = genericControllerType;
            }
            ModelBuilder = modelBuilder;
        }


        public virtual void PopulateFeature(IEnumerable<ApplicationPart> parts, ControllerFeature feature)
        {
            IEdmModel edmModel = ModelBuilder.GetEdmModel();

            foreach (EntitySetConfiguration entitySet in ModelBuilder.EntitySets)
            {
                // Matching compares FullName values. For example,
                // ApplicationNotificationsController derives from
                // XpoODataController<ApplicationNotification, int>, so no generic controller is
                // generated for ApplicationNotification.
                IEnumerable<TypeInfo> definedControllers =
                    feature.Controllers.Where(i => typeof(IXpoODataController).IsAssignableFrom(i) && !i.IsGenericType);

                // create definition if genericControllerType is not declared
                if (!definedControllers.Any(i => i.BaseType.GenericTypeArguments[0] is Type t && t.FullName == entitySet.EntityType.ClrType.FullName))
                {
                    Type keyType = GetKeyType(entitySet.EntityType);
                    TypeInfo controller = GenericControllerType.MakeGenericType(entitySet.EntityType.ClrType, keyType).GetTypeInfo();
                    // Adding the closed type to feature.Controllers is what makes MVC treat it as
                    // a controller.
                    feature.Controllers.Add(controller);
                }
            }
        }

        /// <summary>
        /// Resolves the CLR type of the entity key by walking up the base-type chain until some
        /// type declares keys. For example, a derived type with no keys of its own, whose base
        /// declares one int key, yields int. Composite keys, or a chain with no key at all, throw
        /// NotSupportedException out of PopulateFeature.
        /// </summary>
        protected virtual Type GetKeyType(EntityTypeConfiguration entityType)
        {
            PrimitivePropertyConfiguration[] keys = entityType.Keys.ToArray();

            if (keys.Length > 1)
            {
                throw new NotSupportedException("Multiple keys defined for entitySet " + entityType.ClrType.FullName + ".");
            }

            if (keys.Length < 1)
            {
                // take base type keys
                if (entityType.BaseType == null)
                {
                    throw new NotSupportedException("There is no key defined for entitySet " + entityType.ClrType.FullName + ".");
                }

                return GetKeyType(entityType.BaseType);
            }

            return keys[0].RelatedClrType;
        }
    }
}
