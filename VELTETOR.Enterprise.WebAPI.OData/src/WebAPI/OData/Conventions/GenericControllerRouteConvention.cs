/*
 * Renames each closed generic controller after the pluralized name of its first type argument. For
 * example, XpoODataController<Customer, int> is given the name returned by Pluralize("Customer"),
 * while non-generic controllers keep their default names.
 */
using VELTETOR.Enterprise.WebAPI.OData.Abstractions;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using System;
using System.Collections.Concurrent;

namespace VELTETOR.Enterprise.WebAPI.OData.Conventions
{
    public class GenericControllerRouteConvention : IControllerModelConvention
    {
        public IODataPluralizationService PluralizationService { get; }

        public GenericControllerRouteConvention(IODataPluralizationService pluralizationService)
        {
            PluralizationService = pluralizationService;
        }

        public virtual void Apply(ControllerModel controller)
        {
            // The is-pattern both tests the type and captures the entity type; the key type in the
            // second argument plays no part in the name.
            if (controller.ControllerType.IsGenericType &&
                controller.ControllerType.GenericTypeArguments[0] is Type t)
            {
                controller.ControllerName = PluralizationService.Pluralize(t.Name);
            }
        }
    }
}
