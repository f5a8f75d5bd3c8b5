/*
 * Defines an exception that also implements IBomesManagedException, created from a message and
 * optionally the exception it wraps.
 */
namespace VELTETOR.BOMES;

public class BomesManagedException : Exception, IBomesManagedException
{
    public BomesManagedException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Keeps the wrapped cause as InnerException, so its type and stack trace stay available.
    /// </summary>
    public BomesManagedException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
