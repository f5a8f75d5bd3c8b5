// Stand-in for ErrorException of Lextm.SharpSnmpLib.Messaging (not served). Written from this
// project's callers only (004 SnmpConnector: ErrorException.Create for a response whose error
// status is not 0).
using System.Net;

namespace Lextm.SharpSnmpLib.Messaging;

/// <summary>An agent answered with an error status.</summary>
public sealed class ErrorException : Exception
{
    private ErrorException(string message) : base(message) { }

    /// <summary>The agent that answered.</summary>
    public IPAddress? Agent { get; private set; }

    /// <summary>The answer.</summary>
    public ISnmpMessage? Body { get; private set; }

    public static ErrorException Create(string message, IPAddress agent, ISnmpMessage body)
    {
        var pdu = body?.Pdu();
        var detail = pdu == null ? string.Empty : $" (agent {agent}, error status {pdu.ErrorStatus}, error index {pdu.ErrorIndex})";
        return new ErrorException(message + detail) { Agent = agent, Body = body };
    }
}
