/*
 * Holds the connection parameters for each kind of data source. Every subclass stores its settings
 * and overrides ComposeDataSourceIdentifier to build a "|"-separated key from the fields that pick
 * out an endpoint. HasSameEndPoint compares two of these keys, so sources with equal keys count as
 * one endpoint even when their DeviceId values differ. Settings left out of the key, such as
 * timeouts, credentials or endianness, do not affect that match.
 */
namespace VELTETOR.BOMES.Persistent.Connectors {
	/// <summary>
	/// Base class for DataSource parameters.
	/// </summary>
	public abstract class DataSourceParameters {
		/// <summary>
		/// Unique identifier of data source. Two data sources with same identifier can share one connection.
		/// </summary>
		public string DeviceId { get; protected set; }

		/// <summary>
		/// Initializes new instance of parameters.
		/// </summary>
		public DataSourceParameters(string id) {
			// DeviceId is kept apart from the endpoint key; IEC104Parameters passes null here and
			// assigns DeviceId afterwards.
			DeviceId = id;
		}

		/// <summary>
		/// Composes unique identifier of data source. Two data sources with same identifier can share one connection.
		/// </summary>
		public abstract string ComposeDataSourceIdentifier();

		/// <summary>
		/// Checks, whether two data source have same endpoint.
		/// </summary>
		public bool HasSameEndPoint<T>(T obj) where T : DataSourceParameters {
			// Compares composed identifiers, not DeviceId, so different devices on one endpoint
			// match. For example, two Snap7 sources with host "plc", port 1, rack 0 and slot 2
			// both compose "Device|Snap7|plc|1|0|2" and match. A null argument returns false
			// before its identifier is composed.
			return obj != null && ComposeDataSourceIdentifier() == obj.ComposeDataSourceIdentifier();
		}
	}

	/// <summary>
	/// SqlDataSource specific wrapper
	/// </summary>
	public class SqlDataSourceParameters : DataSourceParameters {
		public string ConnectionString { get; }
		public DatabaseEngine Engine { get; }
		public TimeSpan ConnectionTimeout { get; }

		/// <summary>
		/// The numeric id becomes the string DeviceId; ConnectionTimeout is stored but is not part
		/// of the identifier.
		/// </summary>
		public SqlDataSourceParameters(DatabaseEngine engine, string connectionString, int id, TimeSpan connectionTimeout) : base(id.ToString()) {
			Engine = engine;
			ConnectionString = connectionString;
			ConnectionTimeout = connectionTimeout;
		}

		public override string ComposeDataSourceIdentifier() {
			// Engine and the whole connection string make up the key, so any textual difference in
			// the connection string gives a different identifier.
			return $"SqlDataSource|{Engine}|{ConnectionString}";
		}
	}

	/// <summary>
	/// Siemens Snap7 specific parameters.
	/// </summary>
	public class Snap7Parameters : DataSourceParameters {
		public string Host { get; }
		public int Port { get; }
		public int Rack { get; }
		public int Slot { get; }
		public bool KeepConnection { get; set; }

		/// <summary>
		/// Initializes Snap7 parameters.
		/// </summary>
		public Snap7Parameters(int deviceId, string host, int port, int rack, int slot, bool keepConnection) : base(deviceId.ToString()) {
			// The host is checked before it is trimmed, and port, rack and slot are checked
			// against 0 before any property is assigned.
			ElrivioArgumentException.ThrowIfNullOrWhiteSpace(host, nameof(host));
			ElrivioArgumentException.ThrowIfLesserThan(port, 0, nameof(port));
			ElrivioArgumentException.ThrowIfLesserThan(rack, 0, nameof(rack));
			ElrivioArgumentException.ThrowIfLesserThan(slot, 0, nameof(slot));

			Host = host.TrimToNull();
			Port = port;
			Rack = rack;
			Slot = slot;
			KeepConnection = keepConnection;
		}

		public override string ComposeDataSourceIdentifier() {
			// Rack and slot are part of the key, so two racks or slots at one host and port
			// compose different identifiers; KeepConnection, the only settable property, is not
			// part of it.
			return $"Device|Snap7|{Host}|{Port}|{Rack}|{Slot}";
		}
	}

	/// <summary>
	/// Snmp specific parameters.
	/// </summary>
	public class SnmpParameters : DataSourceParameters {
		public string Host { get; }
		public int Port { get; }
		public TimeSpan Timeout { get; }
		public SnmpVersion SnmpVersion { get; }

		/// <summary>
		/// Initializes Snmp parameters.
		/// </summary>
		public SnmpParameters(int deviceId, string host, int port, TimeSpan timeout, SnmpVersion snmpVersion) : base(deviceId.ToString()) {
			ElrivioArgumentException.ThrowIfNullOrWhiteSpace(host, nameof(host));
			ElrivioArgumentException.ThrowIfLesserThan(port, 0, nameof(port));

			Host = host.TrimToNull();
			Port = port;
			// A zero timeout is read as "not given" and becomes one hour; for example,
			// TimeSpan.Zero is stored as 01:00:00, while any other value, including a negative
			// one, is kept as passed.
			Timeout = timeout == TimeSpan.Zero ? TimeSpan.FromHours(1) : timeout;
			SnmpVersion = snmpVersion;
		}

		public override string ComposeDataSourceIdentifier() {
			// Timeout and SnmpVersion are not part of the key, so the same host and port with
			// another version compose the same identifier.
			return $"Device|Snmp|{Host}|{Port}";
		}
	}

	/// <summary>
	/// Modbus specific parameters.
	/// </summary>
	public class ModbusParameters : DataSourceParameters {
		public string Host { get; }
		public int Port { get; }
		public DeviceEndianness DeviceEndianness { get; }
		public bool KeepConnection { get; }

		/// <summary>
		/// Initializes Modbus parameters.
		/// </summary>
		public ModbusParameters(int deviceId, string host, int port, DeviceEndianness deviceEndianness, bool keepConnection) : base(deviceId.ToString()) {
			ElrivioArgumentException.ThrowIfNullOrWhiteSpace(host, nameof(host));
			ElrivioArgumentException.ThrowIfLesserThan(port, 0, nameof(port));

			Host = host.TrimToNull();
			Port = port;
			DeviceEndianness = deviceEndianness;
			KeepConnection = keepConnection;
		}

		public override string ComposeDataSourceIdentifier() {
			// Endianness and KeepConnection are not part of the key, so sources that differ only
			// in byte order compose the same identifier.
			return $"Device|Modbus|{Host}|{Port}";
		}
	}

	/// <summary>
	/// MTConnect specific parameters.
	/// </summary>
	public class MTConnectParameters : DataSourceParameters {
		public string DeviceUrl { get; }
		public string DeviceCode { get; }
		/// <summary>
		/// Has no setter and no constructor assignment, so every instance reports "XML".
		/// </summary>
		public string DocumentFormat { get; } = "XML";

		/// <summary>
		/// Initializes MTConnect parameters.
		/// </summary>
		public MTConnectParameters(int deviceId, string deviceUrl, string deviceCode = null) : base(deviceId.ToString()) {
			ElrivioArgumentException.ThrowIfNullOrWhiteSpace(deviceUrl, nameof(deviceUrl));

			DeviceUrl = deviceUrl.TrimToNull();
			// deviceCode is optional and is not validated, unlike deviceUrl.
			DeviceCode = deviceCode.TrimToNull();
		}

		public override string ComposeDataSourceIdentifier() {
			// With no device code the key ends in an empty last segment, so one URL with and
			// without a code composes two different identifiers.
			return $"Device|MTConnect|{DeviceUrl}|{DeviceCode}";
		}
	}

	/// <summary>
	/// Zapsi specific parameters.
	/// </summary>
	public class ZapsiParameters : DataSourceParameters {
		public string DeviceUrl { get; }
		public TimeSpan Timeout { get; }
		public string AnalogFileName { get; }
		public string DigitalFileName { get; }

		/// <summary>
		/// Initializes Zapsi parameters.
		/// </summary>
		public ZapsiParameters(int deviceId, string deviceUrl, string analogFileName, string digitalFileName, TimeSpan? timeout = null) : base(deviceId.ToString()) {
			ElrivioArgumentException.ThrowIfNullOrWhiteSpace(deviceUrl, nameof(deviceUrl));

			DeviceUrl = deviceUrl.TrimToNull();
			AnalogFileName = analogFileName.TrimToNull();
			DigitalFileName = digitalFileName.TrimToNull();
			// An omitted timeout becomes 10 seconds; an explicit TimeSpan.Zero is kept as zero,
			// unlike SnmpParameters.
			Timeout = timeout ?? TimeSpan.FromSeconds(10);
		}

		public override string ComposeDataSourceIdentifier() {
			// Only the URL forms the key; the analog and digital file names do not split sources
			// into separate endpoints.
			return $"Device|Zapsi|{DeviceUrl}";
		}
	}

	/// <summary>
	/// OpcUa specific parameters.
	/// </summary>
	public class OpcUaParameters : DataSourceParameters {
		public string DeviceUrl { get; }
		public TimeSpan Timeout { get; }
		public string Username { get; }
		public string Password { get; }
		public string ClientPrivateKeyFilePath { get; }
		public string ClientCertificateFilePath { get; }
		public OpcUaMessageSecurityMode MessageSecurityMode { get; }
		public OpcUaSecurityPolicy SecurityPolicy { get; }
		public OpcUaUserIdentityAlgorithm UserIdentityAlgorithm { get; }
		public bool KeepConnection { get; }

		/// <summary>
		/// Initializes OpcUa parameters.
		/// </summary>
		public OpcUaParameters(int deviceId, string deviceUrl, string username, string password,
			string clientPrivateKeyFilePath, string clientCertificateFilePath,
			OpcUaMessageSecurityMode messageSecurityMode, OpcUaSecurityPolicy securityPolicy, OpcUaUserIdentityAlgorithm userIdentityAlgorithm,
			TimeSpan timeout, bool keepConnection) : base(deviceId.ToString()) {
			// Only the URL is validated and trimmed; credentials, file paths and the timeout are
			// stored exactly as given.
			ElrivioArgumentException.ThrowIfNullOrWhiteSpace(deviceUrl, nameof(deviceUrl));

			DeviceUrl = deviceUrl.TrimToNull();
			Username = username;
			Password = password;
			ClientPrivateKeyFilePath = clientPrivateKeyFilePath;
			ClientCertificateFilePath = clientCertificateFilePath;
			MessageSecurityMode = messageSecurityMode;
			SecurityPolicy = securityPolicy;
			UserIdentityAlgorithm = userIdentityAlgorithm;
			Timeout = timeout;
			KeepConnection = keepConnection;
		}

		public override string ComposeDataSourceIdentifier() {
			// Credentials and security settings are not part of the key, so one URL used with
			// different credentials composes one identifier.
			return $"Device|OpcUa|{DeviceUrl}";
		}
	}


	/// <summary>
	/// MQTT specific parameters.
	/// </summary>
	public class MQTTBrokerParameters : DataSourceParameters {
		public string Host { get; }
		public string Username { get; }
		public string Password { get; }
		public int Port { get; }
		public MqttConnectionType ConnectionType { get; }

		/// <summary>
		/// Initializes MQTT parameters.
		/// </summary>
		public MQTTBrokerParameters(int deviceId, string host, string username, string password, int port, MqttConnectionType connectionType) : base(deviceId.ToString()) {
			// Port is not range-checked here, unlike the Snap7, Snmp and Modbus constructors.
			ElrivioArgumentException.ThrowIfNullOrWhiteSpace(host, nameof(host));

			Host = host.TrimToNull();
			Username = username;
			Password = password;
			Port = port;
			ConnectionType = connectionType;
		}

		public override string ComposeDataSourceIdentifier() {
			return $"Device|MQTTBroker|{Host}|{Port}";
		}
	}


	/// <summary>
	/// IEC104 specific parameters.
	/// </summary>
	public class IEC104Parameters : DataSourceParameters {
		public string Host { get; }
		public int Port { get; }
		public ushort K { get; }
		public ushort W { get; }
		public uint T1 { get; }
		public uint T2 { get; }
		public uint T3 { get; }
		public ushort Address { get; }

		public TimeZoneInfo TimeZone { get; }
		public string DeviceCode { get; }

		/// <summary>
		/// Initializes IEC104 Client parameters.
		/// </summary>
		public IEC104Parameters(string host, int port, ushort address, ushort k, ushort w, uint t1, uint t2, uint t3, TimeZoneInfo timeZone, string deviceCode) : base(null) {
			ElrivioArgumentException.ThrowIfNullOrWhiteSpace(host, nameof(host));
			Host = host.TrimToNull();
			Port = port;
			// Built from the trimmed host in lower case, the port and the address parameter; for
			// example, host "RTU", port 5 and address 1 give "rtu|5|1".
			DeviceId = $"{Host.TrimToEmptyString().ToLowerInvariant()}|{Port}|{address}";
			K = k;
			W = w;
			T1 = t1;
			T2 = t2;
			T3 = t3;
			DeviceCode = deviceCode;
			Address = address;
			TimeZone = timeZone;
		}

		public override string ComposeDataSourceIdentifier() {
			// Keeps the host's original case, so "RTU" and "rtu" compose different identifiers
			// while their DeviceId values are equal.
			return $"Device|IEC104|{Host}|{Port}|{Address}";
		}
	}
}
