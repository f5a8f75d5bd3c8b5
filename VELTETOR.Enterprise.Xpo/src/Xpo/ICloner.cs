namespace VELTETOR.Enterprise.Xpo;

/// <summary>
/// Makes a copy of a persistent object as an object of the target type (the clone action creates
/// the configured cloner type and calls it through this interface).
/// </summary>
public interface ICloner
{
    object CloneTo(object source, Type targetType);
}
