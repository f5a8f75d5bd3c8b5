/*
 * Exception subclass adding no state of its own; its three constructors only forward to the
 * matching Exception base constructors.
 */
namespace VELTETOR.BOMES.Exceptions;

using System;

public class ElrivioMqttPingFailedException : Exception
{
    public ElrivioMqttPingFailedException()
    {
    }

    public ElrivioMqttPingFailedException(string message) : base(message)
    {
    }

    public ElrivioMqttPingFailedException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
