namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// An object whose custom attribute values are kept as one JSON text member; that member is never
/// shown as its own item in views.
/// </summary>
public interface IElrivioCustomAttributes
{
    /// <summary>
    /// The custom attribute values as JSON.
    /// </summary>
    string CustomPropertiesJson { get; }
}
