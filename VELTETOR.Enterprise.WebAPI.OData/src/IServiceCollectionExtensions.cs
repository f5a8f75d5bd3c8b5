/*
 * Registers the application's OData stack: the default request culture taken from the stored
 * language, OData core services and a query filter, the configuration and cache singletons, the
 * XPO-backed model builder, a custom object model validator, and MVC controllers with generic
 * controller discovery. AddElrivioOData returns the model builder and also registers it as a
 * singleton. Callers can still add types to it until MapElrivioOData builds the EDM model on first
 * resolution. One pluralization instance is shared by the model builder and the controller route
 * convention, so entity set names and controller routes pluralize alike.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.DB.Helpers;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding.Validation;
using Microsoft.Extensions.DependencyInjection;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Globalization;
using VELTETOR.Enterprise.WebAPI.OData;
using VELTETOR.Enterprise.WebAPI.OData.Abstractions;
using VELTETOR.Enterprise.WebAPI.OData.Attributes;
using VELTETOR.Enterprise.WebAPI.OData.Builders;
using VELTETOR.Enterprise.WebAPI.OData.Conventions;
using VELTETOR.Enterprise.WebAPI.OData.Exceptions;
using VELTETOR.Enterprise.WebAPI.OData.Providers;
using VELTETOR.Enterprise.WebAPI.OData.Services;
using VELTETOR.Enterprise.WebAPI.OData.Validation;
using VELTETOR.Utils;
using VELTETOR.WebAPI.Caching;
using VELTETOR.Enterprise.WebAPI.OData.Serialization;
using System.Text.Json;

namespace VELTETOR.Enterprise
{
    public static class IServiceCollectionExtensions
    {
        public static void AddElrivioApiLocalization(this IServiceCollection services)
        {
            // The language is loaded from the database first. The options callback runs only when
            // the options are first resolved, so GlobalLanguageCulture is read at that time and
            // not during registration.
            GlobalizationManager.SetLanguageFromDatabaseByDirectQuery();
            // Setup the localization.
            services.Configure<RequestLocalizationOptions>(options =>
            {
                // Get the global culture.
                options.DefaultRequestCulture = new Microsoft.AspNetCore.Localization.RequestCulture(XpoCache.Localization.GlobalLanguageCulture); 
            });
        }

        public static XpoODataModelBuilder AddElrivioOData(this IServiceCollection services, Microsoft.AspNetCore.Hosting.IWebHostEnvironment environment, IElrivioODataConfiguration odataConfiguration, IODataPluralizationService pluralizer = null)
        {
            // A null configuration throws before anything is registered.
            ElrivioArgumentException.ThrowIfNull(odataConfiguration, nameof(odataConfiguration));

            services.AddOData();
            services.AddODataQueryFilter(new OptimizedEnableQueryAttribute());
            // Validation failures raised through the XPO session options are produced as
            // SimpleValidationException, which wraps the ruleset result.
            Xpo.SessionOptions.SetCustomValidationExceptionProducer<SimpleValidationException>((rulesetValidationResult) =>
            {
                return new SimpleValidationException(rulesetValidationResult);
            });
            
            // The generic type is inferred from the parameter, so this registers the service type
            // IElrivioODataConfiguration, which MapElrivioOData looks up.
            services.AddSingleton(odataConfiguration);
            services.AddSingleton<UniversalCache>();

            // Falls back to ODataPluralizationService when no pluralizer is supplied.
            IODataPluralizationService pluralizationService = pluralizer ?? new ODataPluralizationService();

            var modelBuilder = new XpoODataModelBuilder(XpoTypesInfoHelper.GetXpoTypeInfoSource().XPDictionary, pluralizationService, odataConfiguration);

            // The configuration hook adds its functions and actions before the builder is
            // registered and handed back to the caller.
            odataConfiguration.UpdateBuilder(modelBuilder);
            modelBuilder.Namespace = odataConfiguration.Namespace;
            services.AddSingleton(modelBuilder);

            services.AddSingleton<IObjectModelValidator, ModelValidator>();

            services.AddControllersWithViews(options => {
                // Endpoint routing: the host maps the controllers and the OData route through
                // MapElrivioOData inside UseEndpoints.
                options.EnableEndpointRouting = true;
                // Uses the same pluralization instance as the model builder, so route names and
                // entity set names stay in step.
                options.Conventions.Add(new GenericControllerRouteConvention(pluralizationService));
            }).ConfigureApplicationPartManager(m =>
              {

                  // The provider comes from the configuration, so a subclass that overrides
                  // GetGenericControllerType changes which generic controller is created per type.
                  var genericTypeControllerFeatureProvider = odataConfiguration.GetGenericTypeControllerFeatureProvider(modelBuilder);

                  m.FeatureProviders.Add(genericTypeControllerFeatureProvider);
              }).AddJsonOptions(opts =>
              {
                  // A null naming policy keeps property names as declared instead of the camelCase
                  // that MVC's JSON options use by default.
                  opts.JsonSerializerOptions.PropertyNamingPolicy = null;
              });

            return modelBuilder;
        }
        
    }
}
