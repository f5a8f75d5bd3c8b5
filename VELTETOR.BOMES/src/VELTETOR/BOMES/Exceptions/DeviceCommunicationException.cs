/*
 * Plain Exception subclass with the three standard constructors: parameterless, message only, and
 * message plus inner exception; it adds no members.
 */
namespace VELTETOR.BOMES.Exceptions;

using System;

public class DeviceCommunicationException : Exception
{
    public DeviceCommunicationException()
    {
    }

    public DeviceCommunicationException(string message) : base(message)
    {
    }

    public DeviceCommunicationException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
