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
}
