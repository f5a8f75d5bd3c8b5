/*
 * Two channel states; Closed is an alias holding the same value as Close.
 */
namespace VELTETOR.Ecdac;

public enum ChannelState
{
    Open,
    Close,
    Closed = Close
}
