namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;
/// <summary>
/// Consequent continues where the last processing of the flow ended; the loader calls it
/// LastProcessingTask.
/// </summary>
public enum DataLoadingMethod
{
    Consequent,
    Interval,
    LastProcessingTask = Consequent,
}
