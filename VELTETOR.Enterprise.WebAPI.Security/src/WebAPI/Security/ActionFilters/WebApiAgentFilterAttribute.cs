/*
 * Before each controller action, reads the calling agent from the request and, when that agent
 * names an application, sets the name on the auditing service of the request's unit-of-work
 * factory. A missing piece skips only the audit step: no factory, no agent, a blank application or
 * no auditing service. The base filter still runs in those cases, and it is skipped only when the
 * response has already started.
 */
using VELTETOR.Enterprise.Xpo;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;

namespace VELTETOR.Enterprise.WebAPI.Security.ActionFilters
{
    public sealed class WebApiAgentFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            if (context.HttpContext.Response.HasStarted)
            {
                return;
            }
            // GetService returns null when no factory is registered, so an application without one
            // just skips the audit naming.
            var uowFactory = context.HttpContext.RequestServices.GetService<IUnitOfWorkFactory>();
            if (uowFactory is not null)
            {
                var apiAgent = context.HttpContext.Request.GetWebApiAgentFromRequest();
                if (apiAgent is not null && !string.IsNullOrWhiteSpace(apiAgent.Application))
                {
                    var auditingService = uowFactory.GetAuditingService();
                    if (auditingService is not null)
                    {
                        auditingService.ApplicationName = apiAgent.Application;
                    }
                }
            }

            base.OnActionExecuting(context);
        }
    }
}
