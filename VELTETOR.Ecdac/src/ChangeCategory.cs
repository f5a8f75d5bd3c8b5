namespace VELTETOR.Ecdac;

/// <summary>
/// Kinds of change the client reports: a value, a command, or a channel state change.
/// </summary>
public enum ChangeCategory
{
	Value,
	Command,
	ChannelState,
	// Names the callers use for the same three kinds: types 1-13 are values sent by the device,
	// 45-122 commands, the rest (channel state, M_LES) system.
	Digital = Value,
	Analog = Command,
	System = ChannelState,
	DataObjectSent = Value
}
