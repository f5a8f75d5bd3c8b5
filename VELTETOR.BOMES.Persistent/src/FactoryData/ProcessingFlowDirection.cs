namespace VELTETOR.BOMES.Persistent.FactoryData;
/// <summary>
/// Output is 0 and Input is 1 by declaration order; reordering changes stored or compared values.
/// </summary>
public enum ProcessingFlowDirection
{
    Output,
    Input,
    /// <summary>Designer: the existing node feeds the new one.</summary>
    Conveyor2People = Output,
    /// <summary>Designer: the new node feeds the existing one.</summary>
    People2Conveyor = Input,
    /// <summary>Designer connector: the source node feeds the node attached to it.</summary>
    New = Output,
}
