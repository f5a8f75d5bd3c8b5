using System;

namespace VELTETOR.Enterprise.BusinessModelling.ObjectLocking;

/// <summary>
/// Used when an attempt to manipulate locks is invalid.
/// </summary>
[Serializable]
public class LockManipulationException : Exception
{
    /// <summary>
    /// Default constructor.
    /// </summary>
    public LockManipulationException() { }
    /// <summary>
    /// Constructor from message.
    /// </summary>
    /// <param name="message">Message</param>
    public LockManipulationException(string message) : base(message) { }
    /// <summary>
    /// Constructor with message and inner exception.
    /// </summary>
    /// <param name="message">Message</param>
    /// <param name="innerException">Inner exception</param>
    public LockManipulationException(string message, Exception innerException) : base(message, innerException) { }
}
