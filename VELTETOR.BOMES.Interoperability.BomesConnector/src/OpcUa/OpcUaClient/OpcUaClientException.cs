/*
 * Exception the OPC UA connector throws when a read returns a bad status or a connection cannot be
 * established.
 */
using System;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.OpcUa.OpcUaClient;

public class OpcUaClientException : Exception
{
    public OpcUaClientException() : base()
    { }

    public OpcUaClientException(string message) : base(message)
    { }

    public OpcUaClientException(string message, Exception innerException) : base(message, innerException)
    { }
}
