namespace VELTETOR.Ecdac;

/// <summary>
/// Kinds of change the client reports: a value, a command, or a channel state change.
/// </summary>
public enum ChangeCategory
{
	Value,
	Command,
	ChannelState
}
