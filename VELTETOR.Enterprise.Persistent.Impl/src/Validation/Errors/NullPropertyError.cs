namespace VELTETOR.Enterprise.Validation.Errors;
/// <summary>
/// ValidationError for null properties.
/// </summary>
public class NullPropertyError : ApplicationValidationError
{
    /// <summary>
    /// Creates new NullPropertyError instance.
    /// </summary>
    /// <param name="propertyName">Target property name.</param>
    /// <param name="isFatal">Indicates whether the validation failure is fatal or not.</param>
    public NullPropertyError(string? propertyName, bool isFatal){
        // The caller decides fatality here, unlike the other errors which fix it in their
        // constructors.
        PropertyName = propertyName;
        IsFatalError = isFatal;
    }
    /// <summary>
    /// Returns plain text.
    /// </summary>
    /// <returns>Plain text.</returns>
    public override string ToPlainText()
    {
        // ReSharper disable once UseStringInterpolation
        return $"Property '{PropertyName}' is null. Is fatal error: {IsFatalError}.";
    }
}
