/*
 * Exception that carries the ApplicationUri involved in a failure and optional detail text,
 * alongside the usual message and an optional inner exception.
 */
using System;
using VELTETOR.Enterprise.IO.UriProtocol;

namespace VELTETOR.Enterprise.Persistent.Impl.IO.UriProtocol
{
    public class BrokenLinkException : Exception
    {
        /// <summary>
        /// Null unless the caller passes detail to either constructor.
        /// </summary>
        public string Detail { get; }

        /// <summary>The original URI that triggered the failure.</summary>
        public ApplicationUri Uri { get; }

        public BrokenLinkException(ApplicationUri uri, string message, string detail = null)
            : base(message)
        {
            Uri    = uri;
            Detail = detail;
        }

        public BrokenLinkException(ApplicationUri uri, string message, Exception innerException,
            string detail = null)
            : base(message, innerException)
        {
            Uri    = uri;
            Detail = detail;
        }
    }
}
