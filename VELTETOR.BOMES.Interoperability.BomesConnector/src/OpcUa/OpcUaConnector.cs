/*
 * Reads single numeric values from an OPC UA server through one client object that every method
 * shares. TryConnect creates that client from Parameters when needed and takes it through connect,
 * secure channel and login. PingAsync and ReadAsync both rely on TryConnect. Reinit, Dispose and
 * the finalizer disconnect the client and set it to null, so the next call starts a fresh session.
 * ReadAsync reports each connection attempt to the availability manager and disconnects after the
 * read unless KeepConnection is set.
 */
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.BOMES.Interoperability.BomesConnector.OpcUa.OpcUaClient;

using LibUA.Core;

using VELTETOR.Utils;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.OpcUa;

public class OpcUaConnector : IOpcUaConnector
{
    /// <summary>
    /// TryConnect reads this when it builds a session, and ReadAsync reads it after each read for
    /// KeepConnection; only Reinit replaces it after construction.
    /// </summary>
    public OpcUaParameters Parameters { get; private set; }

    /// <summary>
    /// Null means no session. Every disconnect in this class also sets it to null, so TryConnect
    /// builds a new client the next time.
    /// </summary>
    private OpcClient? Client { get; set; }

    // =========================================================================

    public OpcUaConnector(OpcUaParameters parameters)
    {
        ElrivioArgumentException.ThrowIfNull(parameters, nameof(parameters));

        Parameters = parameters;
    }

    // =========================================================================

    public void Reinit(OpcUaParameters parameters)
    {
        ElrivioArgumentException.ThrowIfNull(parameters, nameof(parameters));

        Parameters = parameters;

        // Dropping the current client makes the next TryConnect build a new one, so a changed URL,
        // timeout or security setting takes effect.
        if (Client is not null)
        {
            Client.Disconnect();
            Client = null;
        }
    }

    // =========================================================================

    public Task<bool> PingAsync()
    {
        // Stays true unless a connected client already exists, so a ping that had to open its own
        // connection closes it again in the finally block.
        bool forceDisconnect = true;
        try
        {
            if (Client is not null && Client.IsConnected is true)
            {
                forceDisconnect = false;

                return Task.FromResult(true);
            }
            else
            {
                // A client that exists but reports it is disconnected is discarded rather than
                // reconnected.
                Client?.Disconnect();
                Client = null;
            }

            TryConnect();

            return Task.FromResult(Client!.IsConnected);
        }
        catch
        {
            // Any failure, from parsing the URL to login, becomes false instead of an exception.
            return Task.FromResult(false);
        }
        finally
        {
            // Exceptions from this cleanup are swallowed, including when no client exists, so they
            // cannot replace the ping result.
            try
            {
                if (forceDisconnect)
                {
                    Client!.Disconnect();
                    Client = null;
                }
            }
            catch
            { }
        }
    }

    // =========================================================================

    public Task<ISignalValue?> ReadAsync(DataSourceAvailabilityManager manager, string nodeId)
    {
        ElrivioArgumentException.ThrowIfNullOrWhiteSpace(nodeId, nameof(nodeId));

        var 
            parsedNodeId = NodeId.TryParse(nodeId);

        // Requests only the Value attribute of this one node, so at most one DataValue is expected
        // back.
        var 
            nodeToRead = new ReadValueId[] { new(parsedNodeId, NodeAttribute.Value, null, new QualifiedName(0, null)) };

        DataValue[]? 
            readings = null;

        // Availability is reported for every attempt: true once the session is ready, or false
        // just before the connection error is rethrown.
        try
        {
            TryConnect();
            manager.EnqueueAvailability(true);
        }
        catch
        {
            manager.EnqueueAvailability(false);
            throw;
        }

        // A status other than Good throws here, before the KeepConnection disconnect below runs.
        var ret = Client!.Read(nodeToRead, out readings);
        if (ret != StatusCode.Good)
        {
            throw new OpcUaClientException($"[StatusCode:{ret}] Error during reading data from server [{nodeId}]!");
        }

        if (Parameters.KeepConnection is false)
        {
            if (Client is not null)
            {
                Client.Disconnect();
                Client = null;
            }
        }

        ISignalValue? value = null;
        if (readings.Length == 1)
        {
            var dataValue = readings[0];
            if (dataValue is not null)
            {
                if (dataValue.SourceTimestamp.HasValue && dataValue.Value is not null)
                {
                    value = new SignalValue(dataValue.SourceTimestamp.Value, Convert.ToDouble(dataValue.Value));
                }
            }
        }

        return Task.FromResult(value);
    }

    /// <summary>
    /// Each stage runs only when the client reports it is not yet done, in the order connect,
    /// secure channel, login, so a reused session skips the finished stages.
    /// </summary>
    private void TryConnect()
    {
        if (Client is null)
        {
            var 
                url = new Uri(Parameters.DeviceUrl);

            // The timeout is truncated to whole seconds: 2.9 seconds becomes 2, and anything under
            // one second becomes 0.
            Client = new OpcClient(url, (int)Parameters.Timeout.TotalSeconds);
        }

        if (Client.IsConnected is false)
        {
            Client.Connect();
        }

        if (Client.IsSecurityChannelInitialized is false)
        {
            Client.InitSecureChannel(ToMessageSecurityMode(Parameters.MessageSecurityMode), ToSecurityPolicy(Parameters.SecurityPolicy), 
                                     Parameters.ClientCertificateFilePath, Parameters.ClientPrivateKeyFilePath);
        }

        if (Client.IsAuthenticated is false)
        {
            Client.Login(Parameters.Username, Parameters.Password, ToUserIdentityAlgorithmType(Parameters.UserIdentityAlgorithm));
        }

        if (Client.IsConnected is false)
        {
            throw new OpcUaClientException("The client is unable to connected!");
        }
    }

    // =========================================================================

    private static string? ToUserIdentityAlgorithmType(OpcUaUserIdentityAlgorithm opcUaUserIdentityAlgorithm)
    {
        return opcUaUserIdentityAlgorithm switch
        {
            OpcUaUserIdentityAlgorithm.None => null,
            OpcUaUserIdentityAlgorithm.None_URI => "http://opcfoundation.org/UA-Profile/Transport/uatcp-uasc-uabinary",
            OpcUaUserIdentityAlgorithm.Rsa15 => "http://www.w3.org/2001/04/xmlenc#rsa-1_5",
            OpcUaUserIdentityAlgorithm.Rsa_Oaep => "http://www.w3.org/2001/04/xmlenc#rsa-oaep",
            OpcUaUserIdentityAlgorithm.Rsa_Oaep_Sha2_256 => "http://opcfoundation.org/UA/security/rsa-oaep-sha2-256",
            OpcUaUserIdentityAlgorithm.RSASHA256_Sig => "http://opcfoundation.org/UA/security/rsa-pss-sha2-256",
            OpcUaUserIdentityAlgorithm.RSASHA1_Sig => "http://www.w3.org/2000/09/xmldsig#rsa-sha1",
            OpcUaUserIdentityAlgorithm.RSASHA256_Sig_2 => "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256",
            _ => throw ElrivioNotSupportedException.Create(opcUaUserIdentityAlgorithm)
        };
    }

    /// <summary>
    /// Translates member by member to the library's mode; a value not listed throws.
    /// </summary>
    private static MessageSecurityMode ToMessageSecurityMode(OpcUaMessageSecurityMode opcUaMessageSecurityMode)
    {
        return opcUaMessageSecurityMode switch
        {
            OpcUaMessageSecurityMode.None => MessageSecurityMode.None,
            OpcUaMessageSecurityMode.Sign => MessageSecurityMode.Sign,
            OpcUaMessageSecurityMode.SignAndEncrypt => MessageSecurityMode.SignAndEncrypt,
            OpcUaMessageSecurityMode.Invalid => MessageSecurityMode.Invalid,
            _ => throw ElrivioNotSupportedException.Create(opcUaMessageSecurityMode)
        };
    }

    /// <summary>
    /// Same member-by-member translation for the security policy; a value not listed throws.
    /// </summary>
    public static SecurityPolicy ToSecurityPolicy(OpcUaSecurityPolicy opcUaSecurityPolicy)
    {
        return opcUaSecurityPolicy switch
        {
            OpcUaSecurityPolicy.None => SecurityPolicy.None,
            OpcUaSecurityPolicy.Basic128Rsa15 => SecurityPolicy.Basic128Rsa15,
            OpcUaSecurityPolicy.Basic256 => SecurityPolicy.Basic256,
            OpcUaSecurityPolicy.Basic256Sha256 => SecurityPolicy.Basic256Sha256,
            OpcUaSecurityPolicy.Aes128_Sha256_RsaOaep => SecurityPolicy.Aes128_Sha256_RsaOaep,
            OpcUaSecurityPolicy.Aes256_Sha256_RsaPss => SecurityPolicy.Aes256_Sha256_RsaPss,
            OpcUaSecurityPolicy.Unknown => SecurityPolicy.Unknown,
            _ => throw ElrivioNotSupportedException.Create(opcUaSecurityPolicy)
        };
    }

    public bool IsDisposed { get; private set; }

    /// <summary>
    /// Also disconnects the client, because Dispose(bool) does not act on its flag.
    /// </summary>
    ~OpcUaConnector()
    {
        Dispose(isDisposingManagedResourcesEnabled: false);
    }

    public void Dispose()
    {
        Dispose(isDisposingManagedResourcesEnabled: true);

        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Can run more than once: a later call finds Client null and only sets IsDisposed again.
    /// </summary>
    protected virtual void Dispose(bool isDisposingManagedResourcesEnabled)
    {
        if (Client is not null)
        {
            Client.Disconnect();
            Client = null;
        }

        IsDisposed = true;
    }
}
