// Stands in for DevExpress.ExpressApp.UserFriendlyException (an error whose message is meant for the user), written
// from this project's callers.
using System;

namespace DevExpress.ExpressApp
{
    public class UserFriendlyException : Exception
    {
        public UserFriendlyException(string message)
            : base(message)
        {
        }

        public UserFriendlyException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
