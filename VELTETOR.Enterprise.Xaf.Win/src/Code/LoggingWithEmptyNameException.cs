/*
 * Exception type that carries only a message, with no extra data of its own.
 */
using System;

namespace VELTETOR.Enterprise.Xaf.Win.Code
{
    public class LoggingWithEmptyNameException : Exception
    {
        public LoggingWithEmptyNameException(string message) : base(message)
        { }
    }
}
