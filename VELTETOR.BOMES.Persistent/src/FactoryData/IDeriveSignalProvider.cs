namespace VELTETOR.BOMES.Persistent.FactoryData;
/// <summary>
/// Marks an object from whose signals other signals can be derived.
/// </summary>
public interface IDeriveSignalProvider
{
}
