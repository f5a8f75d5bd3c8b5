/*
 * Throws a WebApiException with HTTP 400 when the model state is invalid or still unvalidated.
 */
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using VELTETOR.WebAPI.Exceptions;

namespace VELTETOR.Enterprise
{
    public static class ModelStateExtensions
    {
        public static void GuardModelState(this ModelStateDictionary modelState)
        {
            if (modelState.ValidationState == ModelValidationState.Invalid || modelState.ValidationState == ModelValidationState.Unvalidated)
            {
                // Only root-level entries that carry an Exception are listed. Errors added with
                // just a message, or under child keys, do not appear in Errors.
                var errors = modelState.Root.Errors.Where(i => i.Exception != null).Select(i => i.Exception.Message).ToList();
                throw new WebApiException("Invalid model state. Please review the submitted data.", HttpStatusCode.BadRequest, "apiException") { StatusCode = HttpStatusCode.BadRequest, Errors = errors };
            }
        }
    }
}
