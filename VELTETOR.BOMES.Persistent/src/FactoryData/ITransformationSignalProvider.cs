namespace VELTETOR.BOMES.Persistent.FactoryData;
/// <summary>
/// Marks an object whose signals can be transformed.
/// </summary>
public interface ITransformationSignalProvider
{
}
