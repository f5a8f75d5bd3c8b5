/*
 * An Exception subclass that adds no state of its own; both constructors pass the message, and
 * optionally an inner exception as the cause, straight to the base Exception.
 */
using System;

namespace VELTETOR.Enterprise.TaskServer.Impl
{
    public class TasksServerAuthenticationException : Exception
    {
        public TasksServerAuthenticationException(string message) : base(message) { }

        public TasksServerAuthenticationException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
