/*
 * Tightens OData query handling for controllers. It lowers the default query limits, turns GET
 * requests that have no $select into requests with an explicit column list, and rejects $expand
 * when the expansion depth is zero. On each action the configuration is resolved from request
 * services and kept on the attribute instance. ApplyImplicitSelect may then replace the request
 * query before the base handler runs. The column list for each persistent type is built once from
 * the XPO type info and cached in a concurrent dictionary, which every request handled by the
 * instance shares.
 */
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using Microsoft.OData;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using VELTETOR.Enterprise.WebAPI.OData.Controllers;
using VELTETOR.Enterprise.WebAPI.OData.Serialization;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.WebAPI.OData.Attributes
{
    /// <summary>
    /// Opitmized Query Attribute takes advantage of MaxExpandDepth setting to make sure expansion doesn't time out
    /// Expansion defaults to 0 but it can be overriden in EnableQueryAttribute. To guard against overriding set default depth.
    /// </summary>
    public class OptimizedEnableQueryAttribute : EnableQueryAttribute
    {
        /// <summary>
        /// Set on the first executing action and reused afterwards. It stays null when no
        /// configuration service is registered, which keeps implicit select off.
        /// </summary>
        private IElrivioODataConfiguration? ODataConfiguration { get; set; }
        /// <summary>
        /// Member names that never go into an implicit $select, even when they pass every other
        /// filter.
        /// </summary>
        protected string[] ExcludedProperties { get; } = new[] { nameof(VELTETOR.Enterprise.BusinessModelling.IBaseSafeDeleting.DateSafelyDeleted) };
        /// <summary>
        /// Maps each persistent type to its sorted implicit $select member names. An entry is
        /// filled on the first GET for that type and is never cleared.
        /// </summary>
        protected ConcurrentDictionary<Type, string[]> TypeToODataMembersDictionary { get; } = new ConcurrentDictionary<Type, string[]>();

        /// <summary>
        /// A maximum expansion depth of zero makes ValidateQuery refuse every $expand. Null
        /// propagation is off, and a query may have at most 1000 nodes.
        /// </summary>
        public OptimizedEnableQueryAttribute()
        {
            //Ove podrazumevane postavke se mogu promijeniti eksplicitno na [[EnableQuery]] statementu na akciji 
            this.HandleNullPropagation = HandleNullPropagationOption.False;
            this.MaxExpansionDepth = 0;
            this.MaxNodeCount = 1000;
        }

        /// <summary>
        /// The select rewrite runs before base.OnActionExecuting, so the base handler and
        /// everything after it see the replaced query.
        /// </summary>
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            // The lookup repeats on later calls for as long as the service is missing.
            if (this.ODataConfiguration == null)
                this.ODataConfiguration = context.HttpContext.RequestServices.GetService<IElrivioODataConfiguration>();
            if (this.ODataConfiguration?.EnableImplicitSelectOnGetRequests ?? false)
                ApplyImplicitSelect(context);
            base.OnActionExecuting(context);
        }

        /// <summary>
        /// Rewrites the query only when three things hold: the request has no $select key, the
        /// controller implements IXpoODataController, and the routed action is Get. Otherwise the
        /// request is left untouched.
        /// </summary>
        protected virtual void ApplyImplicitSelect(ActionExecutingContext context)
        {
            if (!context.HttpContext.Request.Query.ContainsKey("$select"))
            {
                if (context.Controller is IXpoODataController controller)
                {
                    // A missing action route value yields null, which fails the comparison and
                    // skips the rewrite.
                    if (context.RouteData?.Values["action"]?.ToString() == "Get")
                    {
                        var properties = new string[0];
                        // On a cache miss, TryGetValue sets properties to null, and the list is
                        // rebuilt below.
                        var result = this.TypeToODataMembersDictionary.TryGetValue(controller.GetPersistentType(), out properties);
                        if (!result)
                        {
                            var modelType = controller.GetPersistentType();
                            var typeInfo = XpoCache.FindTypeInfo(controller.GetPersistentType());
                            var members = typeInfo.GetMembers();
                            // Keeps public members that meet any of these: the configuration's
                            // extra filter accepts them; they are persistent simple or Type-valued
                            // properties; they are persistent-alias simple properties ending in
                            // RefId; or they are calculated or read-only persistent properties.
                            // Excluded names are then dropped, and the rest are sorted by name so
                            // the $select stays stable. Example: a persistent string Name and an
                            // aliased simple OrderRefId give Name, OrderRefId.
                            properties = members.Where(i => i != null && i.Source.IsPublic)
                                                .Where(i => this.ODataConfiguration!.AdditionalMemberFilterOnImplicitSelect(i) || (i.IsProperty && i.IsPersistent && (i.IsSimpleType || i.MemberType == typeof(Type))) ||
                                                            (i.IsProperty && i.IsPersistentAlias && i.IsSimpleType && i.Name.EndsWith("RefId")) ||
                                                            (i.IsProperty && i.CalculatedPropertyInfo != null) || (i.IsProperty && i.IsReadOnlyPersistentProperty))
                                                .Where(i => !this.ExcludedProperties.Contains(i.Name))
                                                .OrderBy(i => i.Name).Select(i => i.Name).ToArray();

                            // If two requests build the same type at once, the later write wins
                            // with a list built the same way.
                            TypeToODataMembersDictionary[modelType] = properties;
                        }
                        // Builds a new query collection. Every other key and its values are copied
                        // over, then $select is added and the request's whole Query is replaced.
                        var queryCollection = new Dictionary<string, StringValues>();
                        foreach (var i in context.HttpContext.Request.Query.Where(d => !d.Key.Equals("$select")))
                        {
                            var keyValues = new System.Collections.Generic.List<string>();
                            foreach (var value in i.Value)
                            {
                                keyValues.Add(value!);
                            }
                            queryCollection.Add(i.Key, new StringValues(keyValues.ToArray()));
                        }
                        queryCollection.Add("$select", new StringValues(properties));
                        context.HttpContext.Request.Query = new QueryCollection(queryCollection);
                    }
                }
            }
        }

        public override void OnActionExecuted(ActionExecutedContext actionExecutedContext)
        {
            base.OnActionExecuted(actionExecutedContext);
        }

        /// <summary>
        /// The zero-depth check runs first, so a non-empty $expand fails with ODataException before
        /// base validation. At any other depth the decision is left to the base validator.
        /// </summary>
        public override void ValidateQuery(HttpRequest request, ODataQueryOptions queryOptions)
        {
            // Zero blocks $expand on this attribute.
            if (this.MaxExpansionDepth == 0 && !string.IsNullOrEmpty(queryOptions?.SelectExpand?.RawExpand))
                throw new ODataException("$expand is not allowed on this action.");
            base.ValidateQuery(request, queryOptions);
        }

        public override object ApplyQuery(object entity, ODataQueryOptions queryOptions)
        {
            return base.ApplyQuery(entity, queryOptions);
        }

        public override IQueryable ApplyQuery(IQueryable queryable, ODataQueryOptions queryOptions)
        {
            return base.ApplyQuery(queryable, queryOptions);
        }
    }
}
