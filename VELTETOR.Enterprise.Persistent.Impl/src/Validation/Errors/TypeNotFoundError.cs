namespace VELTETOR.Enterprise.Validation.Errors;
/// <summary>
/// Validation error for missing types.
/// </summary>
public class TypeNotFoundError : ApplicationValidationError
{
    /// <summary>
    /// Target type.
    /// </summary>
    /// <value>string</value>
    public string? TargetType { get; }
    /// <summary>
    /// Creates new TypeNotFoundError instance.
    /// </summary>
    /// <param name="targetType">Target type.</param>
    /// <param name="propertyName">Property name, in which the error occured.</param>
    public TypeNotFoundError(string? targetType, string propertyName){
        // A missing type is always fatal, and the type name may be null when it could not be read.
        TargetType = targetType;
        PropertyName = propertyName;
        IsFatalError = true;
    }
    /// <summary>
    /// Returns plain text.
    /// </summary>
    /// <returns>Plain text.</returns>
    public override string ToPlainText()
    {
        // ReSharper disable once UseStringInterpolation
        return $"Type '{TargetType}' was not found. Property Name: {PropertyName}. Is fatal error: {IsFatalError}.";
    }
}
