namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// What made a node log a diagnostic event.
/// </summary>
public enum ProcessingNodeEventType
{
    Execute = 0,
    Push = 1,
    Pull = 2,
    UpdatePush = 3,
    Listener = 4,
}
