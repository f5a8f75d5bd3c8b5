/*
 * Exception for a failed or missing login. It carries HTTP 401 Unauthorized, a default message and
 * the reason phrase "unauthorized" unless the caller supplies other values.
 */
namespace VELTETOR.Enterprise.WebAPI.Security.Exceptions;
using VELTETOR.WebAPI.Exceptions;

using System.Net;

public class UnauthorizedLoginException : WebApiException {
    public const string DefaultUnauthorizedMessage = "Attempted to perform an unauthorized operation.";

    public UnauthorizedLoginException(
            string message = DefaultUnauthorizedMessage,
            string reasonPhrase = "unauthorized"
        ) : base(message, HttpStatusCode.Unauthorized, reasonPhrase) {
    }
}
