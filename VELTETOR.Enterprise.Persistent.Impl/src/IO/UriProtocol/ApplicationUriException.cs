/*
 * Two exceptions whose messages are built by string.Format from localized resource templates: one
 * inserts an action string, the other an operation type and a Type. Neither keeps the inserted
 * values as properties; they exist only in the message text.
 */
using VELTETOR.Enterprise.Persistent.Impl.Localization;

namespace VELTETOR.Enterprise.IO.UriProtocol;

public class InvalidUrlProtocolOperationTypeException : Exception
{
    public InvalidUrlProtocolOperationTypeException(string action) : base(
        string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_IO_ElrivioUriProtocol_InvalidUrlProtocolOperationTypeException_InvalidUrlProtocolOperationTypeException_ExceptionMessage,
            action))
    {
    }
}

public class UrlProtocolOperationForObjectException : Exception
{
    public UrlProtocolOperationForObjectException(UrlProtocolOperationType operation, Type obj) : base(
        string.Format(
            LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_IO_ElrivioUriProtocol_UrlProtocolOperationForObjectException_UrlProtocolOperationForObjectException_ExceptionMessage,
            operation, obj))
    {
    }
}
