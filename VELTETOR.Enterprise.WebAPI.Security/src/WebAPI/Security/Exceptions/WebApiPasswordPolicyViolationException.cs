/*
 * Exception that reports a password policy violation as HTTP 400 Bad Request with the reason
 * phrase "apiException".
 */
namespace VELTETOR.Enterprise.WebAPI.Security.Exceptions;

using VELTETOR.Enterprise.Security;
using VELTETOR.WebAPI.Exceptions;

using System;
using System.Net;

public class WebApiPasswordPolicyViolationException : WebApiException {
    public WebApiPasswordPolicyViolationException(string message)
        : base(message, HttpStatusCode.BadRequest, "apiException") {
    }

    public WebApiPasswordPolicyViolationException(string message, Exception innerException)
        : base(message, innerException, HttpStatusCode.BadRequest, "apiException") {
    }

    /// <summary>
    /// Reuses the message text of PasswordPolicyViolationException so the API error reads the same
    /// as the domain error; pass the domain exception as innerException to keep its details.
    /// </summary>
    public static WebApiPasswordPolicyViolationException Create(Exception innerException = null) =>
        new(PasswordPolicyViolationException.ExceptionMessage, innerException);
}
