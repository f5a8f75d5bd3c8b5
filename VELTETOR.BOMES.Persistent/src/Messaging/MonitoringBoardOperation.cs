namespace VELTETOR.BOMES.Persistent.Messaging;

/// <summary>
/// Indicates a MonitoringBoard command type
/// </summary>
public enum MonitoringBoardOperation {
	/// <summary>
	/// Start monitoring
	/// </summary>
	Start,

	/// <summary>
	/// Stop Monitoring
	/// </summary>
	Stop,

	/// <summary>
	/// Pause monitoring.
	/// </summary>
	Pause,

	/// <summary>
	/// Switch the board diagnostics on.
	/// </summary>
	EnableDiagnostic,

	/// <summary>
	/// Switch the board diagnostics off.
	/// </summary>
	DisableDiagnostic
}
