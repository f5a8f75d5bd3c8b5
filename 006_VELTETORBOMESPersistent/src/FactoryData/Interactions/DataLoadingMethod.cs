namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;
public enum DataLoadingMethod
{
    Consequent,
    Interval
}
