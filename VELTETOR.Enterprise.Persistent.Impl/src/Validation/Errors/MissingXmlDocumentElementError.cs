namespace VELTETOR.Enterprise.Validation.Errors;
/// <summary>
/// Validation error for missing XML document element.
/// </summary>
public class MissingXmlDocumentElementError : ApplicationValidationError
{
    /// <summary>
    /// Creates new MissingXmlDocumentElementError instance.
    /// </summary>
    /// <param name="documentElementName">Missing element name.</param>
    public MissingXmlDocumentElementError(string? documentElementName)
    {
        // The element name is kept in PropertyName, and a missing document element is always
        // fatal.
        PropertyName = documentElementName;
        IsFatalError = true;
    }
    /// <summary>
    /// Returns plain text.
    /// </summary>
    /// <returns>Plain text.</returns>
    public override string ToPlainText()
    {
        // ReSharper disable once UseStringInterpolation
        return $"Missing XML Document element with name: {PropertyName}. Is fatal error: {IsFatalError}.";
    }
}
