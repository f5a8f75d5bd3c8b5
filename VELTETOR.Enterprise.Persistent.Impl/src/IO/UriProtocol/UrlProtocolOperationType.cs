namespace VELTETOR.Enterprise.IO.UriProtocol
{
    /// <summary>
    /// The operation that a URI asks for.
    /// </summary>
    public enum UrlProtocolOperationType
    {
        /// <summary>
        /// Zero, the default for URIs that cannot be parsed.
        /// </summary>
        NotSupported,
        OpenObjectDetail,
        OpenObjectList,
        ExecuteAction,
        GoToNavigationItem
    }

    public static class UrlProtocolOperationTypeExtension
    {
        /// <summary>
        /// True when the link names no operation the application can carry out.
        /// </summary>
        public static bool IsNoneOperationType(this UrlProtocolOperationType operationType)
        {
            return operationType == UrlProtocolOperationType.NotSupported;
        }
    }
}
