using System;

namespace VELTETOR.Enterprise.BusinessModelling.ObjectLocking;

/// <summary>
/// Used when an error occurs.
/// </summary>
[Serializable]
public class ObjectLockingException : Exception
{
    /// <summary>
    /// Default constructor.
    /// </summary>
    public ObjectLockingException()
    {
    }
    /// <summary>
    /// Constructor from message.
    /// </summary>
    /// <param name="message">Message</param>
    public ObjectLockingException(string message) : base(message)
    {
    }
    /// <summary>
    /// Constructor with message and inner exception.
    /// </summary>
    /// <param name="message">Message</param>
    /// <param name="innerException">Inner exception</param>
    public ObjectLockingException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
