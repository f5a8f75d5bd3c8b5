using VELTETOR.WebAPI.Providers;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace VELTETOR;

/// <summary>
/// Attribute that activates API features based on a feature name.
/// This attribute is used to control access to endpoints with feature-toggle enabled
/// </summary>
public sealed class ApiFeatureActivatorAttribute : ActionFilterAttribute
{
    /// <summary>
    /// Name of the feature to activate.
    /// </summary>
    private string featureName;
    /// <summary>
    /// Constructor for the ApiFeatureActivatorAttribute.
    /// </summary>
    /// <param name="featureName"></param>
    public ApiFeatureActivatorAttribute(string featureName)
    {
        this.featureName = featureName;
    }

    /// <summary>
    /// Overrides the OnActionExecuting method to check if the feature is enabled.
    /// If the feature is not enabled, it returns a NotFoundObjectResult.
    /// </summary>
    /// <param name="context"></param>
    public override void OnActionExecuting(ActionExecutingContext context)
    {
        // Feature names that were never registered through ApiFeatures.SetFeature count as
        // disabled, so a misspelled name hides the endpoint instead of exposing it.
        if (!ApiFeatures.IsFeatureEnabled(featureName))
        {
            // Setting Result short-circuits the pipeline, so the action never runs and callers see
            // a 404 with the same shape as a missing route.
            context.Result = new NotFoundObjectResult("Not found");
        }
    }
}
