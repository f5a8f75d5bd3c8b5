/*
 * Exception that also implements IBomesManagedException; besides two forwarding constructors, a
 * static factory builds a multi-line message from an operation name and setting lines.
 */
namespace VELTETOR.BOMES;

using System;
using System.Text;

public class OperationTimeoutedException : Exception, IBomesManagedException
{
    public OperationTimeoutedException(string message) : base(message)
    {
    }

    public OperationTimeoutedException(string message, Exception innerException) : base(message, innerException)
    {
    }

    public static OperationTimeoutedException CreateForDevice(string opreation, params string[] settings)
    {
        StringBuilder builder = new StringBuilder(100);
        builder.AppendLine($"Operation '{opreation}' for device timeouted!");
        // A null settings array leaves only the header line; with settings "A" and "B" the message
        // is the header, then " - A" and " - B", each line ending in a newline.
        if (settings is not null)
        {
            foreach (string setting in settings)
            {
                builder.AppendLine($" - {setting}");
            }
        }
        return new OperationTimeoutedException(builder.ToString());
    }
}
