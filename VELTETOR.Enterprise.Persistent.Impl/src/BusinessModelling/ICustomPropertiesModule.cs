namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// Marks the types that make up the custom properties module (schemas, categories, properties).
/// </summary>
public interface ICustomPropertiesModule
{
}
