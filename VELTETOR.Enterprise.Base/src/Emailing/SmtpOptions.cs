using System;
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Emailing
{
    /// <summary>
    /// Options for SMTP client.
    /// </summary>
    public class SmtpOptions : ISmtpOptions
    {
        /// <summary>
        /// SMTP server DNS or IP address for connection.
        /// </summary>
        public string HostName { get; set; }

        /// <summary>
        /// SMTP port for connection.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// The SSL connection options.
        /// </summary>
        public ElrivioSecureSocketOptions SocketOptions { get; set; }

        /// <summary>
        /// Timeout for operations made by SMTP client.
        /// </summary>
        public TimeSpan? Timeout { get; set; }

        /// <summary>
        /// If true, the client uses username and password properties (UserName and Password properties) for authentication, otherwhise no authentication is made.
        /// </summary>
        public bool UseAuthentication { get; set; }

        /// <summary>
        /// Username (or email address) for authentication in SMTP server.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Password for authentication in SMTP server.
        /// </summary>
        public string Password { get; set; }

        #region Static Methods

        /// <summary>
        /// Creates empty smtp options.
        /// </summary>
        public static readonly SmtpOptions Empty = new SmtpOptions();

        /// <summary>
        /// Returns smtp options, which doesn't use authorization.
        /// </summary>
        /// <param name="hostName">Host name (IP address or DNS).</param>
        /// <param name="port">The SMTP port for connection.</param>
        /// <returns>Smtp options for unauthorized connection to the specific host.</returns>
        public static SmtpOptions CreateUnauthorizedOptions(string hostName, int port = default)
        {
            // Because the default port value is 0, the port passed to ConnectAsync is 0 unless the
            // caller gives one.
            return new SmtpOptions()
            {
                SocketOptions = ElrivioSecureSocketOptions.None,
                Port = port,
                HostName = hostName
            };
        }

        /// <summary>
        /// Returns smtp options configured for outlook 365 client.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <param name="password">Password.</param>
        /// <returns></returns>
        public static SmtpOptions CreateOutlook365Options(string userName, string password)
        {
            // Port 587 with StartTls: the client connects in plain text and then upgrades to TLS
            // before authenticating.
            return new SmtpOptions()
            {
                UserName = userName,
                Password = password,
                SocketOptions = ElrivioSecureSocketOptions.StartTls,
                Port = 587,
                HostName = "smtp.office365.com",
                UseAuthentication = true
            };
        }

        /// <summary>
        /// Returns smtp options configured for Seznam.cz e-mail service.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <param name="password">Password.</param>
        /// <returns></returns>
        public static SmtpOptions CreateSeznamOptions(string userName, string password)
        {
            return new SmtpOptions()
            {
                UserName = userName,
                Password = password,
                SocketOptions = ElrivioSecureSocketOptions.StartTls,
                Port = 587,
                HostName = "smtp.seznam.cz",
                UseAuthentication = true
            };
        }

        /// <summary>
        /// Returns smtp options configured for gmail.com e-mail service.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <param name="password">Password.</param>
        /// <returns></returns>
        public static SmtpOptions CreateGmailOptions(string userName, string password)
        {
            return new SmtpOptions()
            {
                UserName = userName,
                Password = password,
                SocketOptions = ElrivioSecureSocketOptions.StartTls,
                Port = 587,
                HostName = "smtp.gmail.com",
                UseAuthentication = true
            };
        }

        #endregion
    }
}
