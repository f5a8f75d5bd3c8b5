/*
 * Exception subclass whose constructors hand their message, and any inner exception, straight to
 * Exception.
 */
using System;

namespace VELTETOR.Enterprise.Persistent.Impl.Security.CustomAuthentication
{
    public class UserNameIsEmptyException : Exception
    {
        public UserNameIsEmptyException(string message) : base(message)
        {

        }

        /// <summary>
        /// The passed exception becomes InnerException, keeping the original cause.
        /// </summary>
        public UserNameIsEmptyException(string message, Exception e) : base(message, e)
        {

        }
    }
}
