/*
 * Wraps the LibUA client in a staged connection sequence and relays its subscription callbacks as
 * .NET events. Connect opens the transport and an unsecured channel, fetches the server's
 * application and endpoint descriptions, and keeps the application whose first discovery URL
 * equals the client URI. InitSecureChannel then picks the endpoint that matches a requested
 * security mode and policy, optionally loads a client certificate and key, and opens the channel
 * with that endpoint's server certificate. Login needs that chosen endpoint, and it creates and
 * activates an anonymous or username session. Disconnect clears the stored descriptions and flags.
 */
using LibUA;
using LibUA.Core;
using VELTETOR.Utils;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.OpcUa.OpcUaClient
{
    public class OpcClient : Client
    {
        /// <summary>
        /// Raised from NotifyDataChangeNotifications with the base client's subscription id,
        /// handles and data values passed through unchanged.
        /// </summary>
        public event EventHandler<OnNotifyDataChangeNotificationsArgs> OnNotifyDataChangeNotifications;

        public event EventHandler<OnNotifyEventNotificationsArgs> OnNotifyEventNotifications;

        /// <summary>
        /// Set only by LoadCertificateAndPrivateKey and stays null until both file paths are given
        /// to InitSecureChannel; the base client sees it through the ApplicationCertificate
        /// override.
        /// </summary>
        private X509Certificate2 _applicationCertificate;

        private RSACng _applicationPrivateKey;

        public override X509Certificate2 ApplicationCertificate => _applicationCertificate;

        public override RSACng ApplicationPrivateKey => _applicationPrivateKey;

        /// <summary>
        /// Holds every endpoint the server returned in Connect; InitSecureChannel searches these,
        /// so it must run after a successful Connect.
        /// </summary>
        private EndpointDescription[] EndpointDescriptions { get; set; }

        /// <summary>
        /// These locales are sent with FindServers, GetEndpoints and ActivateSession, so set them
        /// before Connect to affect discovery.
        /// </summary>
        public string[] LocaleIDs { get; set; } = new string[] { "en" };

        public ApplicationDescription ApplicationDescription { get; private set; }

        public EndpointDescription EndpointDescription { get; private set; }

        public Uri Uri { get; }

        /// <summary>
        /// Becomes true only after OpenSecureChannel returns Good in InitSecureChannel; Disconnect
        /// resets it.
        /// </summary>
        public bool IsSecurityChannelInitialized { get; private set; }

        /// <summary>
        /// Becomes true only after Login has both created and activated a session; Disconnect
        /// resets it.
        /// </summary>
        public bool IsAuthenticated { get; private set; }

        /// <summary>
        /// The host, port and local path of the URI go to the base client; the full URI is kept so
        /// GetServer can match discovery URLs.
        /// </summary>
        public OpcClient(Uri uri, int Timeout) : base(uri.Host, uri.Port, uri.LocalPath, Timeout, 262144)
        {
            Uri = uri;
        }

        /// <summary>
        /// Loads certificate and private key from unsecure files into memory.
        /// </summary>
        /// <param name="certificateFilePath"></param>
        /// <param name="privateKeyFilePath"></param>
        /// <exception cref="Exception"></exception>
        private void LoadCertificateAndPrivateKey(string certificateFilePath, string privateKeyFilePath)
        {
            ElrivioArgumentException.ThrowIfFileDoesNotExist(certificateFilePath, nameof(certificateFilePath));
            ElrivioArgumentException.ThrowIfFileDoesNotExist(privateKeyFilePath, nameof(privateKeyFilePath));

            // The certificate file is read directly by X509Certificate2, while the key file is
            // read as text and turned into RSA parameters by UASecurity before it is imported.
            _applicationCertificate = new X509Certificate2(certificateFilePath);

            _applicationPrivateKey = new RSACng();
            var rsaParam = UASecurity.ImportRSAPrivateKey(File.ReadAllText(privateKeyFilePath));
            _applicationPrivateKey.ImportParameters(rsaParam);
        }

        public void Connect()
        {
            try
            {
                // The returned status only feeds the error text; success is judged by IsConnected.
                StatusCode sc = base.Connect();
                if (!base.IsConnected)
                {
                    throw new OpcUaClientException($"[StatusCode:{sc}] Could not connect to server!");
                }

                // Without a secure channel, we cannot do very much.
                base.OpenSecureChannel(MessageSecurityMode.None, SecurityPolicy.None, null);

                // Find the server application instances in the endpoint of the connectecd server
                // Try to match the URI from the connected server with the discovery URLs of these instances...
                base.FindServers(out ApplicationDescription[] appDescs, LocaleIDs);
                // Only a null array is rejected here; an empty one passes and then fails in
                // GetServer because nothing matches.
                if (appDescs == null)
                {
                    throw new OpcUaClientException("No application instance found on server!");
                }

                // ...and the match the correct endpoint afterwards
                base.GetEndpoints(out EndpointDescription[] endpointDescriptions, LocaleIDs);
                EndpointDescriptions = endpointDescriptions ?? throw new OpcUaClientException("No endpoint instance found on server!");

                ApplicationDescription = GetServer(appDescs);
                // Cleared so that Login refuses to run until InitSecureChannel has chosen an
                // endpoint for the requested security settings.
                EndpointDescription = null;
            }
            catch (Exception ex)
            {
                // Every failure above, including this method's own OpcUaClientException, is
                // rethrown wrapped in a generic connect error, with the original as the inner
                // exception.
                throw new OpcUaClientException("Error during connecting to server!", ex);
            }
        }

        public void Disconnect()
        {
            if (base.IsConnected)
            {
                StatusCode sc = base.Disconnect();
                // A non-Good status throws before the fields below are reset, so the flags and
                // descriptions keep their old values.
                if (sc != StatusCode.Good)
                {
                    throw new OpcUaClientException($"[StatusCode:{sc}] Error during disconnecting from server!");
                }

                IsSecurityChannelInitialized = false;
                IsAuthenticated = false;
                ApplicationDescription = null;
                EndpointDescription = null;
                EndpointDescription = null;
            }
        }

        private ApplicationDescription GetServer(ApplicationDescription[] appDescs)
        {
            ElrivioArgumentException.ThrowIfNull(appDescs, nameof(appDescs));

            var uri = Uri.AbsoluteUri.TrimEnd('/');
            ApplicationDescription appDesc = appDescs.FirstOrDefault(i => uri == i.DiscoveryUrls[0].TrimEnd('/'));

            if (appDesc == null)
            {
                throw new OpcUaClientException("No server with discovery url '" + uri + "' is found!");
            }

            return appDesc;
        }

        public void Login(string username, string password, string algorithm = null)
        {
            if (!base.IsConnected)
            {
                throw new OpcUaClientException("The client is not connected!");
            }
            // EndpointDescription is null until InitSecureChannel selects one, and Connect clears
            // it again, so the required order is Connect, then InitSecureChannel, then Login.
            if (EndpointDescription == null)
            {
                throw new OpcUaClientException("The client has not openned secure channel!");
            }

            // An anonymous session is used only when both username and password are blank; a
            // username with an empty password, or the reverse, takes the username path.
            if (string.IsNullOrWhiteSpace(username) && string.IsNullOrWhiteSpace(password))
            {
                // The anonymous token's policy id from the chosen endpoint must be sent at
                // activation, so that endpoint has to offer an anonymous token.
                var token = EndpointDescription.UserIdentityTokens.FirstOrDefault(i => i.TokenType == UserTokenType.Anonymous);

                if (token == null)
                {
                    throw new OpcUaClientException($"No user identity token '{UserTokenType.Anonymous}' is found!");
                }

                StatusCode sc;

                // The session is created from the server description found in Connect and its
                // application URI, using the client's Timeout.
                sc = base.CreateSession(ApplicationDescription, ApplicationDescription.ApplicationUri, Timeout);
                if (sc != StatusCode.Good)
                {
                    throw new OpcUaClientException($"[StatusCode:{sc}] Error during creating session!");
                }

                sc = base.ActivateSession(new UserIdentityAnonymousToken(token.PolicyId), LocaleIDs);
                if (sc != StatusCode.Good)
                {
                    throw new OpcUaClientException($"[StatusCode:{sc}] Error during activating anonymous session!");
                }
            }
            else
            {
                var token = EndpointDescription.UserIdentityTokens.FirstOrDefault(i => i.TokenType == UserTokenType.UserName);

                if (token == null)
                {
                    throw new OpcUaClientException($"No user identity token '{UserTokenType.UserName}' is found!");
                }

                StatusCode sc;
                sc = base.CreateSession(ApplicationDescription, ApplicationDescription.ApplicationUri, this.Timeout);
                if (sc != StatusCode.Good)
                {
                    throw new OpcUaClientException($"[StatusCode:{sc}] Error during creating session!");
                }

                // The password is sent as UTF-8 bytes together with the endpoint's username policy
                // id; the algorithm is passed through unchanged and is null by default.
                sc = base.ActivateSession(new UserIdentityUsernameToken(token.PolicyId, username, Encoding.UTF8.GetBytes(password), algorithm), LocaleIDs);
                if (sc != StatusCode.Good)
                {
                    throw new OpcUaClientException($"[StatusCode:{sc}] Error during activating username session!");
                }
            }

            // Reached only when both the session creation and the activation returned Good.
            IsAuthenticated = true;
        }

        public void InitSecureChannel(MessageSecurityMode messageSecurityMode, SecurityPolicy securityPolicy, string clientCertificateFilePath, string clientPrivateKeyFilePath)
        {
            if (!base.IsConnected)
            {
                throw new OpcUaClientException("The client is not connected!");
            }

            // Throws if Connect stored no endpoint descriptions or if no endpoint matches both the
            // mode and the policy.
            EndpointDescription = GetEndpointDescription(EndpointDescriptions, messageSecurityMode, securityPolicy);

            // Load user certificate and private key
            TryLoadClientCertificate(clientCertificateFilePath, clientPrivateKeyFilePath);

            // Initialize the secure channel
            try
            {
                // The server certificate comes from the endpoint chosen above, which matches the
                // requested mode and policy.
                byte[] serverCert = EndpointDescription.ServerCertificate;
                StatusCode sc = base.OpenSecureChannel(messageSecurityMode, securityPolicy, serverCert);

                if (sc != StatusCode.Good)
                {
                    throw new OpcUaClientException($"[StatusCode:{sc}] Error during openning secure channel between client and server!");
                }
            }
            catch (Exception ex)
            {
                // As in Connect, a non-Good status thrown inside the try block is wrapped again,
                // so callers always get this message with the detail as the inner exception.
                throw new OpcUaClientException("Error during openning secure channel between client and server! Please verify the settings of the secure connection and the validity of the client certificates.", ex);
            }

            IsSecurityChannelInitialized = true;
        }

        /// <summary>
        /// A blank path is ignored and a non-blank one must point to an existing file. Certificate
        /// and key are loaded only when both paths are given; with just one path, any previously
        /// loaded values are kept.
        /// </summary>
        private void TryLoadClientCertificate(string clientCertificateFilePath, string clientPrivateKeyFilePath)
        {
            if(!string.IsNullOrWhiteSpace(clientCertificateFilePath))
                ElrivioArgumentException.ThrowIfFileDoesNotExist(clientCertificateFilePath, nameof(clientCertificateFilePath));                

            if(!string.IsNullOrWhiteSpace(clientPrivateKeyFilePath))
                ElrivioArgumentException.ThrowIfFileDoesNotExist(clientPrivateKeyFilePath, nameof(clientPrivateKeyFilePath));                

            if (!string.IsNullOrWhiteSpace(clientCertificateFilePath) && !string.IsNullOrWhiteSpace(clientPrivateKeyFilePath))
                LoadCertificateAndPrivateKey(clientCertificateFilePath, clientPrivateKeyFilePath);
        }

        private EndpointDescription GetEndpointDescription(EndpointDescription[] endpointDescs, MessageSecurityMode messageSecurityMode, SecurityPolicy securityPolicy)
        {
            ElrivioArgumentException.ThrowIfNull(endpointDescs, nameof(endpointDescs));

            // The policy enum value is cast to an index into LibUA's table of policy URIs, and the
            // first endpoint with both the same mode and that URI is chosen.
            EndpointDescription endpointDesc = endpointDescs.FirstOrDefault(i => i.SecurityMode == messageSecurityMode && i.SecurityPolicyUri == Types.SLSecurityPolicyUris[(int)securityPolicy]);

            if (endpointDesc == null)
            {
                throw new OpcUaClientException($"No matching message security mode '{messageSecurityMode}' and security policy '{securityPolicy}' are found!");
            }

            return endpointDesc;
        }

        public override void NotifyDataChangeNotifications(uint subscrId, uint[] clientHandles, DataValue[] notifications)
        {
            // Called by the base client for data changes. With no subscribers the notification is
            // dropped; otherwise handlers run synchronously on the calling thread.
            OnNotifyDataChangeNotifications?.Invoke(this, new OnNotifyDataChangeNotificationsArgs(subscrId, clientHandles, notifications));
        }

        public override void NotifyEventNotifications(uint subscrId, uint[] clientHandles, object[][] notifications)
        {
            // Relays event notifications the same way, passing the jagged array on exactly as
            // received.
            OnNotifyEventNotifications?.Invoke(this, new OnNotifyEventNotificationsArgs(subscrId, clientHandles, notifications));
        }
    }
}
