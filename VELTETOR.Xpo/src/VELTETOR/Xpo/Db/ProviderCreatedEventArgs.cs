namespace VELTETOR.Xpo.Db
{
    using System;
    using DevExpress.Xpo.DB;

    /// <summary>
    /// Carries a connection provider that was just constructed, so a handler can set it up (for
    /// example add the NOLOCK tables of the MS SQL provider) before the data layer uses it.
    /// </summary>
    public class ProviderCreatedEventArgs : EventArgs
    {
        public ProviderCreatedEventArgs(ConnectionProviderSql provider)
        {
            Provider = provider;
        }

        /// <summary>
        /// The provider that raised the event.
        /// </summary>
        public ConnectionProviderSql Provider { get; }
    }
}
