namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// The numeric values are part of the stored or configured contract; renumbering changes how
    /// existing settings are read.
    /// </summary>
    public enum ElrivioSecureSocketOptions
    {
        //
        // Summary:
        //     The connection should not be secured.
        None = 0,
        //
        // Summary:
        //     The connection should use TLS or SSL, depending on the scheme of the URI (TLS
        //     for 'smtps' and SSL for 'imaps' and 'pop3s').
        SslOnConnect = 1,
        //
        // Summary:
        //     The connection should use the STARTTLS command if the protocol supports it.
        StartTls = 2,
        //
        // Summary:
        //     The connection should use STARTTLS when the server offers it, else stay unsecured.
        StartTlsWhenAvailable = 3
    }
}
