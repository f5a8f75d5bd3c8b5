namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// How values travel along a processing flow. Auto lets the flow pick Push or Pull from what both ends support; the other names are the words the callers use for the same two directions.
/// </summary>
public enum FlowType : byte
{
    Auto = 0,
    Push = 1,
    Pull = 2,
    /// <summary>Spelling used by the diagram designer.</summary>
    PULL = Pull,
    /// <summary>Spelling used by the diagram designer.</summary>
    PUSH = Push,
    /// <summary>Outputs that values can be pushed to.</summary>
    Pushable = Push,
    /// <summary>Diagram tool: the new node is the target and receives values.</summary>
    Forward = Push,
    /// <summary>The target reads (pulls) the values it asks for.</summary>
    Specific = Pull,
    /// <summary>Diagram tool: the new node is the source and is read from.</summary>
    Backward = Pull,
    /// <summary>Diagram tool without a chosen direction.</summary>
    None = Auto,
}
