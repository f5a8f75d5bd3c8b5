/*
 * Exception carrying an HTTP status code and reason phrase for the API error response, plus
 * optional detail text and a list of error strings set through object initializers. Every
 * constructor chains to the last one, so status and reason default to 400 Bad Request and
 * "apiException" unless given.
 */
using System.Collections.Generic;
using System.Net;

namespace VELTETOR.WebAPI.Exceptions

{
    public class WebApiException : System.Exception
    {
        public const string DefaultReasonPhrase = "apiException";
        public const HttpStatusCode DefaultHttpStatusCode = HttpStatusCode.BadRequest;

        public HttpStatusCode StatusCode { get; init; }

        public string ReasonPhrase { get; init; }

        public WebApiException(HttpStatusCode statusCode = DefaultHttpStatusCode, string reasonPhrase = DefaultReasonPhrase) : this(null, statusCode, reasonPhrase)
        {
        }

        public WebApiException(string? message, HttpStatusCode statusCode = DefaultHttpStatusCode, string reasonPhrase = DefaultReasonPhrase) : this(message, null, statusCode, reasonPhrase)
        {

        }



        /// <summary>
        /// Left empty unless set; the handler copies it into the problem detail.
        /// </summary>
        public string Detail { get; init; } = string.Empty;

        public List<string> Errors { get; init; } = new List<string>();

        public WebApiException(string? message, System.Exception? innerException, HttpStatusCode statusCode = DefaultHttpStatusCode, string reasonPhrase = DefaultReasonPhrase) : base(message, innerException)
        {
            StatusCode = statusCode;
            ReasonPhrase = reasonPhrase;
        }
    }
}
