/*
 * Wraps a MailKit SmtpClient behind IElrivioSmtpClient: the constructor stores the options,
 * ConnectAsync creates the MailKit client on first use through the overridable CreateClient, then
 * connects and optionally authenticates, and SendAsync and Save turn a MailMessage into a
 * MimeMessage through MailKitConverter. ConnectAsync must run before SendAsync, while Save needs
 * no connection. Dispose disconnects and drops the client, so a later ConnectAsync builds a fresh
 * one.
 */
using VELTETOR.Utils;
using MailKit.Net.Smtp;
using MimeKit;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.Enterprise.Emailing.Core
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ElrivioSmtpClient : IElrivioSmtpClient, IDisposable
    {
        protected ISmtpOptions Options { get; }

        protected SmtpClient MailKitSmtpClient { get; private set; }

        #region .ctor()

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ElrivioSmtpClient(ISmtpOptions options)
        {
            ElrivioArgumentException.ThrowIfNull(options, nameof(options));
            Options = options;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates new instance of SMTP client.
        /// </summary>
        /// <returns></returns>
        protected virtual SmtpClient CreateClient()
        {
            var smtpClient = new SmtpClient();

            if (Options.Timeout != null)
            {
                // Rounding up keeps a small non-zero timeout from truncating to zero; for example,
                // 1.2 ms becomes 2 ms.
                smtpClient.Timeout = (int)Math.Ceiling(Options.Timeout.Value.TotalMilliseconds);
            }

            return smtpClient;
        }

        /// <summary>
        /// Connects to smtp server.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token for the SMTP session.</param>
        public virtual async Task ConnectAsync(CancellationToken cancellationToken = default)
        {
            // An existing client that is no longer connected is reused rather than recreated, so
            // CreateClient runs only on the first connect or after Dispose.
            if (MailKitSmtpClient == null)
            {
                MailKitSmtpClient = CreateClient();
            }
            else if (MailKitSmtpClient.IsConnected)
            {
                // A second connect on a live session throws instead of silently reconnecting.
                throw new InvalidOperationException("SMTP client is already connected!");
            }

            var socketOptions = MailKitConverter.GetSocketOptions(Options.SocketOptions);
            await MailKitSmtpClient.ConnectAsync(Options.HostName, Options.Port, socketOptions, cancellationToken);

            if (Options.UseAuthentication)
            {
                await MailKitSmtpClient.AuthenticateAsync(Options.UserName, Options.Password, cancellationToken);
            }

            // Capabilities is filled from the server greeting during ConnectAsync, so these masks
            // must come after it; with Chunking and BinaryMime cleared, MailKit sends through
            // plain DATA instead of BDAT.
            MailKitSmtpClient.Capabilities &= ~SmtpCapabilities.Chunking;
            MailKitSmtpClient.Capabilities &= ~SmtpCapabilities.BinaryMime;
        }

        /// <summary>
        /// Sends email.
        /// </summary>
        /// <param name="email">Email.</param>
        /// <param name="cancellationToken">Cancellation token for the SMTP session.</param>
        public virtual async Task SendAsync(MailMessage email, CancellationToken cancellationToken = default)
        {
            if (MailKitSmtpClient == null || !MailKitSmtpClient.IsConnected)
            {
                throw new InvalidOperationException("SMTP client is not connected! Use the 'ConnectAsync' method!");
            }

            // The converted MimeMessage is disposed once sending finishes.
            using (MimeMessage message = MailKitConverter.GetMessage(email, cancellationToken))
            {
                await MailKitSmtpClient.SendAsync(message, cancellationToken);
            }
        }

        /// <summary>
        /// Saves e-mail to file.
        /// </summary>
        /// <param name="email">Email to save to local file.</param>
        /// <param name="filePath">Absolute path of file to which will be email saved.</param>
        public virtual void Save(MailMessage email, string filePath)
        {
            using (var mimeMessage = MailKitConverter.GetMessage(email, default))
            {
                mimeMessage.WriteTo(filePath);
            }
        }

        public void Dispose()
        {
            if (MailKitSmtpClient != null)
            {
                MailKitSmtpClient.Disconnect(true, default);
                MailKitSmtpClient.Dispose();
                // Clearing the reference lets a later ConnectAsync create a new client instead of
                // touching the disposed one.
                MailKitSmtpClient = null;
            }
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
