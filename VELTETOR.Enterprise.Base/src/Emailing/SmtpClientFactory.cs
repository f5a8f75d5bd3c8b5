using VELTETOR.Enterprise.Emailing.Core;
using VELTETOR.Utils;
using System;

namespace VELTETOR.Enterprise.Emailing
{
    /// <summary>
    /// Static class for creating instance of smtp client.
    /// </summary>
    public static class SmtpClientFactory
    {
        #region Properties

        /// <summary>
        /// Reference for creating smtp client.
        /// </summary>
        private static ISmtpClientService ClientFactory = new ElrivioSmtpClientService();

        #endregion

        #region Methods

        /// <summary>
        /// Creates new instance of smtp client.
        /// </summary>
        /// <returns>Returns smtp client.</returns>
        public static IElrivioSmtpClient CreateSmtpClient(ISmtpOptions options)
        {
            // A custom service that returns null fails here, so callers never receive a null
            // client.
            IElrivioSmtpClient client = ClientFactory.Create(options);
            if(client == null)
            {
                throw new InvalidOperationException("ISmtpClientService returned null from the Create method!");
            }
            return client;
        }

        /// <summary>
        /// Changes smtp client service (for creating instance of smtp client)
        /// </summary>
        /// <param name="service"></param>
        public static void ChangeSmtpClientService(ISmtpClientService service)
        {
            ElrivioArgumentException.ThrowIfNull(service, nameof(service));

            // The service is replaced process-wide with no locking. Every later CreateSmtpClient
            // call, including the one in MailMessage.Save, uses the new service.
            ClientFactory = service;
        }

        #endregion

        #region Default ISmtpClientService

        private sealed class ElrivioSmtpClientService : ISmtpClientService
        {
            public IElrivioSmtpClient Create(ISmtpOptions options)
            {
                return new ElrivioSmtpClient(options);
            }
        }

        #endregion
    }
}
