/*
 * Reads numeric values from an SNMP v1 or v2 agent through SharpSnmpLib. ReadAsync either sends a
 * single GET for an exact OID or walks a subtree with repeated GET-NEXT requests. In both cases it
 * turns the returned variables into an OID-to-double dictionary and returns the one requested
 * value as a timestamped signal. A one-slot semaphore makes GET requests and whole walks on one
 * connector run one at a time, because each walk keeps its starting OID in instance state. After a
 * failed read, a short TCP connect probe decides whether to report an unavailable source or
 * rethrow, and that outcome goes to the availability manager.
 */
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Utils;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Pipeline;
using System.Net;
using System.Net.Sockets;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.Snmp
{
    public class SnmpConnector : ISnmpConnector
    {
        #region PROPERTIES

        /// <summary>
        /// Replaced by Reinit; every later request reads host, port, version and timeout from
        /// whatever object is current.
        /// </summary>
        public SnmpParameters Parameters { get; private set; }
        /// <summary>
        /// Set by the first step of a walk (request id 0) and compared by every later step to
        /// decide when the walk has left the subtree; because it is shared, only one walk may run
        /// at a time.
        /// </summary>
        private string RootOid { get; set; }

        #endregion PROPERTIES

        #region PRIVATE_METHODS

        /// <summary>
        /// Initial count 1, so only one holder at a time; both public entry points into the network
        /// code acquire it.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);

        #endregion PRIVATE_METHODS

        #region PUBLIC_METHODS

        public SnmpConnector(SnmpParameters parameters)
        {
            Reinit(parameters);
        }

        /// <summary>
        /// A null argument throws before assignment, so the previous parameters stay in effect.
        /// </summary>
        public void Reinit(SnmpParameters parameters)
        {
            ElrivioArgumentException.ThrowIfNull(parameters);
            Parameters = parameters;
        }

        /// <summary>
        /// Translates the project's version enum to the library's code; any member other than V1
        /// and V2 throws not-supported.
        /// </summary>
        public VersionCode ToVersionCode(SnmpVersion snmpVersion)
        {
            return snmpVersion switch
            {
                SnmpVersion.V1 => VersionCode.V1,
                SnmpVersion.V2 => VersionCode.V2,
                _ => throw ElrivioNotSupportedException.Create(snmpVersion),
            };
        }

        /// <summary>
        /// Probes reachability by opening a TCP connection to the configured host and port with a
        /// 250 ms limit; any exception, including the timeout cancellation, yields false.
        /// </summary>
        public async Task<bool> PingAsync()
        {
            try
            {
                using var tcpClient = new TcpClient();

                CancellationTokenSource timeoutSource = new CancellationTokenSource(250);
                await tcpClient.ConnectAsync(Parameters.Host, Parameters.Port, timeoutSource.Token);
                return tcpClient.Connected;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Each variable is keyed by its OID text; data whose text does not parse as a double under
        /// the current culture is stored as 0, and a repeated OID in one PDU would make
        /// Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, double> ReadValuesFromPdu(ISnmpPdu pdu)
        {
            ElrivioArgumentException.ThrowIfNull(pdu);
            Dictionary<string, double> resultDict = new Dictionary<string, double>();

            foreach (var item in pdu.Variables)
            {
                if (double.TryParse(item.Data.ToString(), out double value))
                    resultDict.Add(item.Id.ToString(), value);
                else
                    resultDict.Add(item.Id.ToString(), 0);
            }

            return resultDict;
        }

        /// <summary>
        /// Reads the value of the device from the specified OID.
        /// </summary>
        /// <param name="dateExecuted">The date when the read operation was executed.</param>
        /// <param name="index">The index used to traverse the OID tree values (0 if we want to read the exact OID).</param>
        /// <returns>A sorted list containing the date and the read signal value.</returns>
        /// <exception cref="UnavailableDataSourceException">Thrown when the read fails and the device is not reachable.</exception>
        public async Task<SortedList<DateTime, ISignalValue>> ReadAsync(DateTime dateExecuted, int index, string identifier, string communityString, DataSourceAvailabilityManager manager, CancellationToken cancellationToken = default)
            {
            Dictionary<string, double> results = null;
            string fullIdentifier = null;
            try
            {
                // Index 0 reads the exact OID; otherwise the whole subtree under identifier is
                // walked and the entry "identifier.index" is picked, e.g. identifier
                // 1.3.6.1.2.1.2.2.1.10 with index 3 reads key 1.3.6.1.2.1.2.2.1.10.3.
                if (index == 0)
                {
                    fullIdentifier = identifier;
                    results = await GetAsync(communityString, identifier);
                }
                else
                {
                    fullIdentifier = $"{identifier}.{index}";
                    results = await GetNextAsync(communityString, identifier);
                }
            }
            catch (Exception ex)
            {
                // The reachability check runs only after a failed read; when the host still
                // answers, availability is recorded and the original error is rethrown.
                if (!await PingAsync())
                {
                    // Unreachable host: availability false is recorded and the original error is
                    // wrapped with host and port.
                    manager.EnqueueAvailability(false);
                    throw UnavailableDataSourceException.Create(ex, $"Host: {Parameters.Host}", $"Port: {Parameters.Port}");
                }
                else
                {
                    manager.EnqueueAvailability(true);
                    throw;
                }
            }

            // If the walk did not return the requested key, the indexer throws
            // KeyNotFoundException.
            double resultValue = results[fullIdentifier];

            // The result holds exactly one entry, keyed by the execution date passed in.
            return new SortedList<DateTime, ISignalValue>()
            {
                { dateExecuted, new SignalValue(dateExecuted, resultValue) }
            };
        }

        /// <summary>
        /// Gets the value of the device from the specified OIDs.
        /// </summary>
        /// <param name="oids">The list of OID identifiers.</param>
        /// <returns>A dictionary containing OID identifiers with their corresponding values.</returns>
        public async Task<Dictionary<string, double>> GetAsync(string snmpCommunity, params string[] oids)
        {
            // All given OIDs go into one GET request, so one failing error status rejects the
            // whole batch.
            ElrivioArgumentException.ThrowIfArrayNullOrEmpty(oids);

            List<Variable> variables = new List<Variable>();
            oids.ForEach(i => variables.Add(new Variable(new ObjectIdentifier(i))));
            CancellationTokenSource? timeoutSource = null;

            try
            {
                // Waiting inside the try means the finally always releases, even when parsing or
                // the request fails.
                await _semaphore.WaitAsync();
                // Host must be a literal IP address; a host name makes Parse throw
                // FormatException.
                IPAddress ip = IPAddress.Parse(Parameters.Host);

                // A zero Timeout means no time limit at all rather than an immediate cancel.
                timeoutSource = Parameters.Timeout == TimeSpan.Zero ? null : new CancellationTokenSource(Parameters.Timeout);

                var request = new GetRequestMessage(0, ToVersionCode(Parameters.SnmpVersion), new OctetString(snmpCommunity), variables);
                ISnmpMessage message = await request
                                    .GetResponseAsync(new IPEndPoint(ip, Parameters.Port), timeoutSource?.Token ?? CancellationToken.None);

                ISnmpPdu response = message.Pdu();

                // Any nonzero SNMP error status rejects the response instead of returning partial
                // values.
                if (response.ErrorStatus.ToInt32() != 0)
                {
                    throw ErrorException.Create("Error in response !", ip, message);
                }

                return ReadValuesFromPdu(response);
            }
            catch (OperationCanceledException ex)
            {
                // Only cancellation from this method's own timeout becomes a timeout exception;
                // any other cancellation propagates unchanged.
                if (timeoutSource != null && ex.CancellationToken == timeoutSource.Token)
                {
                    throw OperationTimeoutedException.CreateForDevice("GetResponseAsync", $"Host: {Parameters.Host}", $"Port: {Parameters.Port}", $"Timeout: {Parameters.Timeout.ToTimeSpanExpression()}");
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Gets next values from root OIDs.
        /// </summary>
        private async Task<Dictionary<string, double>> GetNextAsync(string snmpCommunity, params string[] oids)
        {
            // Walks each root OID in turn and merges all subtrees into one dictionary.
            ElrivioArgumentException.ThrowIfArrayNullOrEmpty(oids);
            Dictionary<string, double> resultDict = new Dictionary<string, double>();

            try
            {
                // The lock is held for the whole walk because the recursive overload does not take
                // it but writes RootOid.
                await _semaphore.WaitAsync();
                foreach (string oid in oids)
                {
                    var subtreeValues = await GetNextAsync(0, snmpCommunity, oid);
                    resultDict.AddRange(subtreeValues);
                }
            }
            finally
            {
                _semaphore.Release();
            }

            return resultDict;
        }

        /// <summary>
        /// One walk step: sends GET-NEXT for oid, keeps the answer while it has exactly one
        /// variable whose OID starts with RootOid, then recurses from that OID with the request id
        /// increased by one.
        /// </summary>
        private async Task<Dictionary<string, double>> GetNextAsync(int requestId, string snmpCommunity, string oid)
        {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(oid);

            // Request id 0 marks the first call of a walk, so only it fixes the subtree root.
            if (requestId == 0)
                RootOid = oid;

            List<Variable> variables = new List<Variable>()
            {
                new Variable(new ObjectIdentifier(oid))
            };

            IPAddress ip = IPAddress.Parse(Parameters.Host);

            ISnmpMessage message;
            CancellationTokenSource? timeoutSource = null;
            ISnmpPdu? response = null;
            try
            {
                // As in GetAsync, a zero Timeout means no time limit rather than an immediate cancel.
                timeoutSource = Parameters.Timeout == TimeSpan.Zero ? null : new CancellationTokenSource(Parameters.Timeout);

                message = await (new GetNextRequestMessage(requestId, ToVersionCode(Parameters.SnmpVersion), new OctetString(snmpCommunity), variables))
                                    .GetResponseAsync(new IPEndPoint(ip, Parameters.Port), timeoutSource?.Token ?? CancellationToken.None);


                response = message.Pdu();

                if (response.ErrorStatus.ToInt32() != 0)
                {
                    throw ErrorException.Create("Error in response !", ip, message);
                }
            }
            catch (OperationCanceledException ex)
            {
                if (timeoutSource != null && ex.CancellationToken == timeoutSource.Token)
                {
                    throw OperationTimeoutedException.CreateForDevice("GetNextAsync", $"Host: {Parameters.Host}", $"Port: {Parameters.Port}", $"Timeout: {Parameters.Timeout.ToTimeSpanExpression()}");
                }
                else
                {
                    throw;
                }
            }


            Dictionary<string, double> resultDict = new Dictionary<string, double>();
            // The first answer outside the subtree ends the walk, and that value is not included.
            if (response.Variables.Count == 1 && response.Variables[0].Id.ToString().StartsWith(RootOid))
            {
                var pduValues = ReadValuesFromPdu(response);
                resultDict.AddRange(pduValues);

                // Recursion depth grows with the number of entries in the subtree.
                var nextValues = await GetNextAsync(requestId + 1, snmpCommunity, response.Variables[0].Id.ToString());
                resultDict.AddRange(nextValues);
            }

            return resultDict;
        }

        /// <summary>
        /// Once the semaphore is disposed, any later read throws ObjectDisposedException when it
        /// tries to acquire it.
        /// </summary>
        public void Dispose()
        {
            _semaphore.Dispose();
            GC.SuppressFinalize(this);
        }

        #endregion PUBLIC_METHODS
    }
}
