namespace VELTETOR.Enterprise.Validation.Errors;
/// <summary>
/// Validation error, when there is invalid property editor name.
/// </summary>
public class InvalidPropertyEditorTypeError : ApplicationValidationError
{
    /// <summary>
    /// Target property editor.
    /// </summary>
    /// <value>string</value>
    public string? PropertyEditor { get; }
    /// <summary>
    /// Creates a new InvalidPropertyEditorTypeError instance.
    /// </summary>
    /// <param name="propertyName">Target property name.</param>
    /// <param name="propertyEditor">Target property editor.</param>
    public InvalidPropertyEditorTypeError(string? propertyName, string? propertyEditor)
    {
        // Both values may be null, in which case the message shows empty quotes.
        PropertyEditor = propertyEditor;
        PropertyName = propertyName;
    }
    /// <summary>
    /// Returns plain text.
    /// </summary>
    /// <returns>Plain text.</returns>
    public override string ToPlainText()
    {
        // This error is never marked fatal by its constructor, so IsFatalError stays at its
        // default unless set elsewhere.
        return $"Property '{PropertyName}' has invalid property editor '{PropertyEditor}'.";
    }
}
