/*
 * Registers request localization and maps one OData route whose per-route container is filled from
 * services that AddElrivioOData put in the application container. MapDefaultElrivioOData forwards
 * to MapElrivioOData with only the deserializer provider replaced. MapElrivioOData checks each
 * optional type against its OData base type, applies the configured time zone and maps the
 * controllers. It then enables the query options globally and registers the route. The route
 * container receives the chosen provider and converter types, the EDM model built by the shared
 * model builder, and attribute-aware routing conventions, and then the caller's own configuration.
 * It resolves from endpointRouteBuilder.ServiceProvider, so service registration must already have
 * happened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Builder;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.AspNet.OData.Formatter.Deserialization;
using Microsoft.AspNet.OData.Formatter.Serialization;
using Microsoft.AspNet.OData.Routing.Conventions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OData;
using Microsoft.OData.Edm;
using VELTETOR.Enterprise.WebAPI.OData;
using VELTETOR.Enterprise.WebAPI.OData.Builders;
using VELTETOR.Enterprise.WebAPI.OData.Serialization;
using VELTETOR.Utils;
using VELTETOR.WebAPI;
using AspNetBuilder = Microsoft.AspNet.OData.Builder;

namespace VELTETOR.Enterprise
{
    public static class IApplicationBuilderExtensions
    {
        /// <summary>
        /// The parameterless UseRequestLocalization reads RequestLocalizationOptions from the
        /// container, which is where AddElrivioApiLocalization sets the default culture.
        /// </summary>
        public static void UseElrivioRequestLocalization(this IApplicationBuilder app)
        {
            app.UseRequestLocalization();
        }

        public static void MapDefaultElrivioOData(this IEndpointRouteBuilder endpointRouteBuilder, Action<IContainerBuilder> additionalConfigureAction = null, string prefix = "odata")
        {
            // Serializer provider and payload converter are passed as null, so nothing is
            // registered for them in the route container.
            MapElrivioOData(endpointRouteBuilder, null, typeof(ElrivioODataDeserializerProvider), null, additionalConfigureAction, prefix);
        }

        public static void MapElrivioOData(this IEndpointRouteBuilder endpointRouteBuilder, Type odataSerializerProviderType, Type odataDeserializerProviderType, Type payloadConverterType, Action<IContainerBuilder> additionalConfigureAction = null, string prefix = "odata")
        {
            // A null type means "register nothing". A non-null type must be the base type or
            // derive from it. A wrong type therefore throws here at startup rather than when the
            // route container first resolves it.
            if (odataSerializerProviderType != null && !typeof(ODataSerializerProvider).IsAssignableFrom(odataSerializerProviderType))
            {
                throw new ArgumentException($"Given {nameof(odataSerializerProviderType)} is not assignable from {nameof(ODataSerializerProvider)}!");
            }

            if (odataDeserializerProviderType != null && !typeof(ODataDeserializerProvider).IsAssignableFrom(odataDeserializerProviderType))
            {
                throw new ArgumentException($"Given {nameof(odataDeserializerProviderType)} is not assignable from {nameof(ODataDeserializerProvider)}!");
            }

            if (payloadConverterType != null && !typeof(ODataPayloadValueConverter).IsAssignableFrom(payloadConverterType))
            {
                throw new ArgumentException($"Given {nameof(payloadConverterType)} is not assignable from {nameof(ODataPayloadValueConverter)}!");
            }

            // Both services come from AddElrivioOData. With no model builder registered, the failure
            // only appears when the EDM model is first resolved. Without the configuration, the
            // time-zone step is skipped.
            var modelBuilder = endpointRouteBuilder.ServiceProvider.GetService<XpoODataModelBuilder>();
            var odataConfig = endpointRouteBuilder.ServiceProvider.GetService<IElrivioODataConfiguration>();

            // The time zone is applied only when a configuration is registered and its
            // TimeZoneInfo is not null; the base ElrivioODataConfiguration returns UTC.
            if (odataConfig?.TimeZoneInfo != null)
            {
                endpointRouteBuilder.SetTimeZoneInfo(odataConfig.TimeZoneInfo);
            }

            endpointRouteBuilder.MapControllers();
            endpointRouteBuilder.EnableDependencyInjection();
            // Turns on $count, $filter, $orderby, $expand and $select for all routes. MaxTop(null)
            // sets no upper limit on $top.
            endpointRouteBuilder
              .Count()
              .Filter()
              .OrderBy()
              .Expand()
              .Select()
              .MaxTop(null);
            endpointRouteBuilder.MapODataRoute(
                    routeName: "ODataRoute",
                    routePrefix: prefix,
                    configureAction: (containerBuilder) =>
                    {
                        // Each of the three optional registrations happens only for a non-null
                        // type, as singletons of the route container.
                        if (payloadConverterType != null)
                        {
                            containerBuilder.AddService(Microsoft.OData.ServiceLifetime.Singleton, typeof(ODataPayloadValueConverter), payloadConverterType);
                        }

                        if (odataDeserializerProviderType != null)
                        {
                            containerBuilder.AddService(Microsoft.OData.ServiceLifetime.Singleton, typeof(ODataDeserializerProvider), odataDeserializerProviderType);
                        }

                        if (odataSerializerProviderType != null)
                        {
                            containerBuilder.AddService(Microsoft.OData.ServiceLifetime.Singleton, typeof(ODataSerializerProvider), odataSerializerProviderType);
                        }

                        // The factory defers GetEdmModel until the model is first resolved, and as
                        // a singleton it runs once per route container. The captured modelBuilder
                        // is the one resolved above.
                        containerBuilder.AddService(Microsoft.OData.ServiceLifetime.Singleton, typeof(IEdmModel), (sp) => modelBuilder.GetEdmModel());
                        // The route name given here must match the routeName of this MapODataRoute
                        // call so that attribute routing attaches to this route.
                        containerBuilder.AddService<IEnumerable<IODataRoutingConvention>>(Microsoft.OData.ServiceLifetime.Singleton, sp => ODataRoutingConventions.CreateDefaultWithAttributeRouting("ODataRoute", endpointRouteBuilder.ServiceProvider));

                        // Runs after the registrations above, so the caller can add further
                        // services to the same route container.
                        additionalConfigureAction?.Invoke(containerBuilder);
                    });
        }
    }
}
