namespace VELTETOR.BOMES.Persistent.FactoryData;
/// <summary>
/// Output is 0 and Input is 1 by declaration order; reordering changes stored or compared values.
/// </summary>
public enum ProcessingFlowDirection
{
    Output,
    Input
}
