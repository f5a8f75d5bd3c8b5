/*
 * Defines an exception whose constructor passes a message and an optional cause, default null, to
 * Exception.
 */
using System;

namespace VELTETOR.BOMES.Persistent.FactoryData.Scripting;

public class BoardScriptingException : Exception
{
    public BoardScriptingException(string message, Exception innerException = null)
        : base(message, innerException)
    {
    }
}
