/*
 * Turns an exception into an application/problem+json response. UseCustomErrors installs a
 * terminal middleware chosen by environment; it reads the exception from IExceptionHandlerFeature
 * and passes it to WriteExceptionToResponse, which can also be called directly.
 * CreateProblemDetails maps the exception type to status, title, type and extension fields,
 * including a responsible-actor code and a trace id, while CreateReasonPhrase supplies the HTTP
 * reason phrase. The result is then serialized into the response body.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VELTETOR.Utils.Exceptions;
using VELTETOR.WebAPI.Exceptions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using System.Text.Json;

namespace VELTETOR.WebAPI.Handlers
{
    public static class WebApiExceptionHandler
    {
        public static void UseCustomErrors(this IApplicationBuilder app, IHostEnvironment environment)
        {
            // Only the development variant asks for the stack trace in the response.
            if (environment.IsDevelopment())
                app.Use(WriteDevelopmentResponse);
            else
                app.Use(WriteProductionResponse);
        }

        /// <summary>
        /// next is never invoked, so no later middleware runs after this response is written.
        /// </summary>
        static Task WriteDevelopmentResponse(HttpContext httpContext, Func<Task> next)
            => WriteResponse(httpContext, isDevelopment: true);

        static Task WriteProductionResponse(HttpContext httpContext, Func<Task> next) => WriteResponse(httpContext, isDevelopment: false);

        static async Task WriteResponse(HttpContext httpContext, bool isDevelopment)
        {
            var exceptionHandlerFeature = httpContext.Features.Get<IExceptionHandlerFeature>();
            // Error is null when no exception was recorded, and then nothing is written.
            var ex = exceptionHandlerFeature?.Error;

            await WriteExceptionToResponse(httpContext, ex, isDevelopment);
        }

        public static async Task WriteExceptionToResponse(this HttpContext httpContext, Exception? ex, bool writeExtendedExceptionInfo = false)
        {
            if (ex is not null)
            {
                httpContext.Response.ContentType = "application/problem+json";

                var problemDetails = CreateProblemDetails(httpContext, ex, writeExtendedExceptionInfo);
                // Status always has a value here because CreateProblemDetails starts it at 500.
                if (problemDetails.Status.HasValue)
                    httpContext.Response.StatusCode = problemDetails.Status.Value;

                // Set the custom reason phrase
                var responseFeature = httpContext.Response.HttpContext.Features.Get<IHttpResponseFeature>();
                if (responseFeature is not null)
                    responseFeature.ReasonPhrase = CreateReasonPhrase(httpContext, ex, writeExtendedExceptionInfo);

                Stream stream = httpContext.Response.Body;
                // Serializes using the ProblemDetails type metadata exposed by
                // JsonWebApiExceptionSerializationContext.
                await JsonSerializer.SerializeAsync(stream, problemDetails,
                    JsonWebApiExceptionSerializationContext.Default.ProblemDetails);
            }
        }

        /// <summary>
        /// Yields null for exceptions that are neither WebApiException nor validation exceptions.
        /// </summary>
        private static string? CreateReasonPhrase(HttpContext httpContext, Exception exception, bool includeDetails)
        {
            string? reasonPhrase = null;
            if (exception is WebApiException webApiException)
                reasonPhrase = webApiException.ReasonPhrase;
            else if (exception is IValidationException)
                reasonPhrase = "validation-error";

            return reasonPhrase;
        }

        private static ProblemDetails CreateProblemDetails(HttpContext httpContext, Exception exception, bool isDevelopment)
        {
            // Defaults apply to any exception the switch does not refine: status 500, the
            // exception message as title, and the generic type name.
            var problemDetails = new ProblemDetails { Status = StatusCodes.Status500InternalServerError };
            string title = exception.Message ?? "Unexpected error occurred";
            string? errorDetail = string.Empty;
            string type = nameof(Exception);
            bool writeStacktrace = true;

            List<string>? errors = null;

            IValidationResultItem[]? validationResultItems = null;

            ResponsibleActor? responsibleActor = ResponsibleActor.Self;
            int? statusCode = null;

            // Cases are tried in order and the first match wins, so an exception that is both a
            // validation and a responsible-actor exception is reported as a validation error.
            switch (exception)
            {
                case WebApiException webApiException:
                    statusCode = (int)webApiException.StatusCode;
                    type = nameof(WebApiException);
                    errorDetail = webApiException.Detail;
                    errors = webApiException.Errors;
                    // A 401 hides the detail text and suppresses the stack trace even in
                    // development.
                    if (statusCode == StatusCodes.Status401Unauthorized)
                    {
                        errorDetail = null;
                        writeStacktrace = false;
                    }

                    // For example, 404 keeps the actor Self, while 503 switches it to
                    // ExternalAccountStranded.
                    if (statusCode < StatusCodes.Status500InternalServerError)
                        responsibleActor = ResponsibleActor.Self;
                    else
                        responsibleActor = ResponsibleActor.ExternalAccountStranded;
                    break;
                case IValidationException validationException:
                    statusCode = StatusCodes.Status400BadRequest;
                    title = validationException.Message;
                    // Reuses the items when they already form an array, otherwise copies them into
                    // one; null stays null.
                    validationResultItems = validationException.ValidationResultItems as IValidationResultItem[] ?? validationException.ValidationResultItems?.ToArray();
                    responsibleActor = ResponsibleActor.Self;
                    type = "ValidationException";
                    break;

                case IResponsibleActorException responsibleActorEx:
                    // Only Self exceptions become 400 with their own type name; any other actor
                    // keeps status 500 and the generic type.
                    if (responsibleActorEx.Actor == ResponsibleActor.Self)
                    {
                        statusCode = StatusCodes.Status400BadRequest;
                        title = responsibleActorEx.Message ?? string.Empty;
                        responsibleActor = ResponsibleActor.Self;
                        type = responsibleActorEx.GetType().Name;
                    }
                    else
                    {
                        type = nameof(Exception);
                    }

                    break;

                default:
                    type = nameof(Exception);
                    break;
            }

            problemDetails.Title = title;
            problemDetails.Detail = errorDetail;
            problemDetails.Type = type;
            if (statusCode.HasValue)
                problemDetails.Status = statusCode;
            if (errors is not null && errors.Count > 0)
                problemDetails.Extensions["errors"] = errors;

            if (validationResultItems is not null && validationResultItems.Length > 0)
                problemDetails.Extensions["validationItems"] = validationResultItems;

            if (isDevelopment && writeStacktrace)
                problemDetails.Extensions["stackTrace"] = exception.ToString();

            // The actor is written as its integer enum value.
            problemDetails.Extensions["responsibleActor"] = Convert.ToInt32(responsibleActor);

            // Prefers the current Activity id and falls back to the request's TraceIdentifier.
            var traceId = Activity.Current?.Id ?? httpContext?.TraceIdentifier;
            if (traceId != null)
                problemDetails.Extensions["traceId"] = traceId;

            return problemDetails;
        }
    }
}
